/*
 * Registers task types in the service registry and routes schema, table and view processing to
 * jobs that share one comparer. Each route passes the job a SyncStep with an algorithm type and
 * two comparison sides. Added objects become local changes and leave the conflict list. Removed
 * objects are flipped, become remote changes and leave the conflict list.
 */
using System.Collections.Generic;
using Devart.Shell;


namespace DatabaseComparison.Modules {
	internal class ComparisonModule : zG920XhJaa0J9AZ7Iy8.BaseProvider {
	    private Synchronization.DatabaseSynchronizer synchronizer;
	    private Comparison.DatabaseComparer comparer;
	    private SyncJobsExtra.ExtraStepJob extraStepJob;
	    private lctMnet3tgJ8yRgMsJP.UpdateStepJob updateStepJob;

	    /// <summary>
	    /// Each registration pairs a service key with a task type and a numeric argument, and all
	    /// of them happen before any job is built.
	    /// </summary>
	    public ComparisonModule(Devart.Shell.IIocContainer container, vD2u6yh5GnpXnA8wecc.TaskContext context) : base(container, context) {
	        GetServices().GetRegistry().Register(EVeaRn4Jgfx3vSSOJa.ServiceKey.SchemaComparison, typeof (SchemaComparisonTasks.SchemaComparisonTask), 2);
	        GetServices().GetRegistry().Register(EVeaRn4Jgfx3vSSOJa.ServiceKey.SchemaSynchronization, typeof (SchemaSynchronizationTasks.SchemaSynchronizationTask), 1);
	        GetServices().GetRegistry().Register(EVeaRn4Jgfx3vSSOJa.ServiceKey.RepositorySource, typeof (RepositorySourceLoading.RepositorySourceTask), 2);
	        GetServices().GetRegistry().Register(EVeaRn4Jgfx3vSSOJa.ServiceKey.CheckIn, typeof (global::Tasks.VersionControl.CheckInTask), 1);
	        GetServices().GetRegistry().Register(EVeaRn4Jgfx3vSSOJa.ServiceKey.Revert, typeof (VersionControlRevert.RevertChangesTask), 1);
	        GetServices().GetRegistry().Register(EVeaRn4Jgfx3vSSOJa.ServiceKey.NoOp, typeof (global::Tasks.NoOp.NoOpTask), 1);
	        GetServices().GetRegistry().Register(EVeaRn4Jgfx3vSSOJa.ServiceKey.CheckOut, typeof (CheckOutTasks.CheckOutTask), 1);
	        GetServices().GetRegistry().Register(EVeaRn4Jgfx3vSSOJa.ServiceKey.DatabaseComparison, typeof (DatabaseComparison.Tasks.DatabaseComparisonTask), 1);
	        // The comparer must be created first because the synchronizer and both step jobs
	        // receive it; creating them earlier would pass them the still-null field.
	        comparer = new Comparison.DatabaseComparer(GetContext(), GetServices());
	        synchronizer = new Synchronization.DatabaseSynchronizer(GetContext(), GetServices(), comparer);
	        extraStepJob = new SyncJobsExtra.ExtraStepJob(GetContext(), GetServices(), comparer);
	        updateStepJob = new lctMnet3tgJ8yRgMsJP.UpdateStepJob(GetContext(), GetServices(), comparer);
	    }

	    protected override void ProcessSchemaObjects(k8RpBxCtcehh2eLlOO.ActionParameters parameters) {
	        // Schema objects go through the synchronizer with no comparison side on either end.
	        synchronizer.Run(parameters, new I33iNMhypN2NDABk94J.SyncStep(wtkCdOAcxBsrgdpY8a.AlgorithmType.Synchronize, ttX9DIH5oooOY83OgU.ComparisonSide.None, ttX9DIH5oooOY83OgU.ComparisonSide.None));
	    }

	    protected override void ProcessTableObjects(k8RpBxCtcehh2eLlOO.ActionParameters parameters) {
	        // Table objects are committed with the sides ordered Database then SourceFolder; the
	        // view step uses the reverse order.
	        extraStepJob.Run(parameters, new I33iNMhypN2NDABk94J.SyncStep(wtkCdOAcxBsrgdpY8a.AlgorithmType.Commit, ttX9DIH5oooOY83OgU.ComparisonSide.Database, ttX9DIH5oooOY83OgU.ComparisonSide.SourceFolder));
	    }

	    protected override void ProcessViewObjects(k8RpBxCtcehh2eLlOO.ActionParameters parameters) {
	        updateStepJob.Run(parameters, new I33iNMhypN2NDABk94J.SyncStep(wtkCdOAcxBsrgdpY8a.AlgorithmType.Update, ttX9DIH5oooOY83OgU.ComparisonSide.SourceFolder, ttX9DIH5oooOY83OgU.ComparisonSide.Database));
	    }

	    protected override void ApplyAddedObjects(System.Collections.Generic.IEnumerable<ComparisonStates.ComparisonPair> objects) {
	        foreach (ComparisonStates.ComparisonPair pair in objects) {
	            // Recording the pair as a local change and dropping it from the conflicts means an
	            // object applied here stops being reported as a conflict.
	            GetContext().GetLocalChanges().Add(pair);
	            GetContext().GetConflicts().Remove(pair);
	        }
	    }

	    protected override void ApplyRemovedObjects(System.Collections.Generic.IEnumerable<ComparisonStates.ComparisonPair> objects) {
	        foreach (ComparisonStates.ComparisonPair pair in objects) {
	            // FlipComparison's return value is ignored, so the pair passed to it is the one
	            // stored as a remote change.
	            ComparisonStates.ComparisonPair.FlipComparison(pair);
	            GetContext().GetRemoteChanges().Add(pair);
	            GetContext().GetConflicts().Remove(pair);
	        }
	    }
	}
}
