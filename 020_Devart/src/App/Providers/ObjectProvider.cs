/*
 * Maps insert, update, delete and save actions onto schema comparison and synchronization work.
 * The constructor first registers eight task types in a registry under service keys. It then
 * builds one parallel sync job and one comparison action from the same two base members. Updates
 * go to the parallel sync job and deletes go to the comparison action, each with a fresh SyncStep.
 * Insert and both save hooks throw NotSupportedException, so callers can only update or delete
 * through this provider.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.Shell;
using CheckOutTasks;
using ComparisonActions;
using ComparisonStates;
using EVeaRn4Jgfx3vSSOJa;
using I33iNMhypN2NDABk94J;
using k8RpBxCtcehh2eLlOO;
using RepositorySourceLoading;
using SchemaComparisonTasks;
using SchemaSynchronizationTasks;
using SyncJobsParallel;
using SyncJobsReadOnly;
using Tasks.NoOp;
using Tasks.VersionControl;
using ttX9DIH5oooOY83OgU;
using vD2u6yh5GnpXnA8wecc;
using VersionControlRevert;
using wtkCdOAcxBsrgdpY8a;
using zG920XhJaa0J9AZ7Iy8;

namespace App.Providers
{
    internal class ObjectProvider : BaseProvider
    {
        /// <summary>
        /// Created once in the constructor and reused by every OnUpdate call.
        /// </summary>
        private ParallelSyncJob parallelSyncJob;

        /// <summary>
        /// Created once in the constructor and reused by every OnDelete call.
        /// </summary>
        private SchemaComparisonAction comparisonAction;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectProvider(IIocContainer container, TaskContext context)
            : base(container, context)
        {
            // Each call passes a service key, a task type and an integer argument to the registry.
            // All eight registrations run before the two job objects below are created.
            ggtdCOfiFn().GetRegistry().Register((ServiceKey)1, typeof(SchemaComparisonTask), 2);
            ggtdCOfiFn().GetRegistry().Register((ServiceKey)4, typeof(SchemaSynchronizationTask), 1);
            ggtdCOfiFn().GetRegistry().Register((ServiceKey)0, typeof(RepositorySourceTask), 2);
            ggtdCOfiFn().GetRegistry().Register((ServiceKey)6, typeof(CheckInTask), 1);
            ggtdCOfiFn().GetRegistry().Register((ServiceKey)7, typeof(RevertChangesTask), 1);
            ggtdCOfiFn().GetRegistry().Register((ServiceKey)8, typeof(NoOpTask), 1);
            ggtdCOfiFn().GetRegistry().Register((ServiceKey)5, typeof(CheckOutTask), 1);
            ggtdCOfiFn().GetRegistry().Register((ServiceKey)10, typeof(ReadOnlyCompareJob), 1);
            // This job and the action below are built from the same two base members, so they work
            // against the same registry that was just filled.
            parallelSyncJob = new ParallelSyncJob(mDtdixAe6Z(), ggtdCOfiFn());
            comparisonAction = new SchemaComparisonAction(mDtdixAe6Z(), ggtdCOfiFn());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnInsert(ActionParameters parameters)
        {
            // This provider does not support inserts; any insert action fails immediately.
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnUpdate(ActionParameters parameters)
        {
            // Builds a new SyncStep on each call, with the same comparison side given for both
            // side arguments.
            parallelSyncJob.Run(parameters, new SyncStep((AlgorithmType)0, (ComparisonSide)3, (ComparisonSide)3));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDelete(ActionParameters parameters)
        {
            // Unlike OnUpdate, this step passes two different comparison sides and another
            // algorithm type.
            comparisonAction.Run(parameters, new SyncStep((AlgorithmType)2, (ComparisonSide)0, (ComparisonSide)2));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnBeforeSave(IEnumerable<ComparisonPair> objects)
        {
            // Save hooks are not supported either, so any save that reaches this provider throws
            // before and after the write.
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAfterSave(IEnumerable<ComparisonPair> objects)
        {
            throw new NotSupportedException();
        }
    }
}
