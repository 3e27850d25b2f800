/*
 * Runs each step of a schema comparison and version-control workflow as a task borrowed from an
 * InstancePool under a ServiceKey. Every method has the same shape: it acquires and casts the
 * task, passes in inputs through setters, calls Run with the caller's CancellationToken and
 * progress item, and reads any result. It then releases the task in a finally block, so the pool
 * gets it back even when Run throws or is cancelled. Data moves between steps only through the
 * caller: the IComparisonResult returned by CompareObjects is what GenerateRevisionItems and
 * GetCheckedComparisonObjects take as input.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ComparisonWorkflows
{
    using Devart.SytaTor.Compare;
    using Devart.SytaTor;
    using Devart.SytaTor.VersionControl;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Controls;
    using Devart.Shell.Wizard;
    using ComparisonStates;
    using ComparisonModel;
    using TaskKeys;
    using TaskProgressModel;
    using Tasks.Pooling;
    using SchemaComparisonTasks;
    using RepositorySourceLoading;
    using Tasks.VersionControl;
    using VersionControlRevert;
    using Tasks.NoOp;
    using CheckOutTasks;
    using Tasks.Dependencies;

    internal static class ComparisonCommands
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IComparisonResult CompareObjects(IEnumerable<IDbObject> source, IEnumerable<IDbObject> target, InstancePool pool, CancellationToken cancellationToken, ITaskItem operationInfo)
        {
            // The cast assumes the pool maps ServiceKey.SchemaComparison to a
            // SchemaComparisonTask. It sits before the try, so a failed acquire or cast leaves
            // nothing to release.
            SchemaComparisonTask comparator = (SchemaComparisonTask)pool.Acquire(ServiceKey.SchemaComparison);
            try
            {
                comparator.SetSourceObjects(source);
                comparator.SetTargetObjects(target);
                comparator.Run(cancellationToken, operationInfo);
                // The return value is read before the finally block runs, so the result is taken
                // while this call still holds the task and before it goes back to the pool.
                return comparator.ComparisonResult;
            }
            finally
            {
                pool.Release(comparator);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IList<IRevisionItem> GenerateRevisionItems(IComparisonResult comparisonResult, ComparisonSide executionType, ComparisonSide scanRevisionType, InstancePool pool, CancellationToken cancellationToken, ITaskItem operationInfo)
        {
            SchemaSynchronizationTasks.SchemaSynchronizationTask synchronizer = (SchemaSynchronizationTasks.SchemaSynchronizationTask)pool.Acquire(ServiceKey.SchemaSynchronization);
            synchronizer.ComparisonResult = comparisonResult;
            try
            {
                // scanRevisionType sets the source side and executionType sets the target side,
                // which is the reverse of their order in the parameter list.
                synchronizer.SetSourceMode(scanRevisionType);
                synchronizer.SetTargetMode(executionType);
                synchronizer.Run(cancellationToken, operationInfo);
                // Only a RevisionItems scan yields a list. For any other scanRevisionType the task
                // runs only for its side effects and null is returned, so callers must check for
                // null before iterating.
                return scanRevisionType == ComparisonSide.RevisionItems ? synchronizer.GetRevisionItems() : null;
            }
            finally
            {
                pool.Release(synchronizer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetComparisonMode(ComparisonSide scanRevisionType, InstancePool pool, CancellationToken cancellationToken, ITaskItem operationInfo)
        {
            RepositorySourceTask update = (RepositorySourceTask)pool.Acquire(ServiceKey.RepositorySource);
            try
            {
                // Nothing is returned; the effect of this step is whatever the repository-source
                // task changes during Run for the chosen side.
                update.SetSourceKind(scanRevisionType);
                update.Run(cancellationToken, operationInfo);
            }
            finally
            {
                pool.Release(update);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CommitRevision(IList<IRevisionItem> revisionItems, string comment, InstancePool pool, CancellationToken cancellationToken, ITaskItem operationInfo)
        {

            CheckInTask checkInTask = (CheckInTask)pool.Acquire(ServiceKey.CheckIn);
            try
            {
                // Both the revision items and the comment are set before Run. An exception from
                // the check-in reaches the caller after the task has been released.
                checkInTask.SetRevisionItems(revisionItems);
                checkInTask.SetComment(comment);
                checkInTask.Run(cancellationToken, operationInfo);
            }
            finally
            {
                pool.Release(checkInTask);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UpdateRevisionItems(IList<IRevisionItem> revisionItems, InstancePool pool, CancellationToken cancellationToken, ITaskItem operationInfo)
        {
            RevertChangesTask revertTask = (RevertChangesTask)pool.Acquire(ServiceKey.RevertChanges);
            try
            {
                revertTask.SetRevisionItems(revisionItems);
                revertTask.Run(cancellationToken, operationInfo);
                return;
            }
            catch (Exception ex)
            {
                // A failed revert is only logged through Tracer and swallowed, so the caller
                // cannot tell success from failure. Because the catch takes every Exception, an
                // OperationCanceledException thrown by Run is swallowed as well.
                Tracer.WriteException(ex);
                return;
            }
            finally
            {
                pool.Release(revertTask);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunNoOpTask(InstancePool pool, CancellationToken cancellationToken, ITaskItem operationInfo)
        {
            NoOpTask noOpTask = (NoOpTask)pool.Acquire(ServiceKey.NoOp);
            try
            {
                noOpTask.Run(cancellationToken, operationInfo);
                return;
            }
            catch (Exception ex)
            {
                // Any failure, cancellation included, is logged and swallowed in the same way as
                // in the revert step.
                Tracer.WriteException(ex);
                return;
            }
            finally
            {
                pool.Release(noOpTask);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecuteOperation(InstancePool pool, CancellationToken cancellationToken, ITaskItem operationInfo)
        {
            CheckOutTask checkOutTask = (CheckOutTask)pool.Acquire(ServiceKey.CheckOut);
            try
            {
                // The check-out takes no inputs beyond the token and the progress item. Exceptions
                // propagate, and the finally still returns the task to the pool.
                checkOutTask.Run(cancellationToken, operationInfo);
            }
            finally
            {
                pool.Release(checkOutTask);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyDirection(ComparisonSide executionType, InstancePool pool, CancellationToken cancellationToken, ITaskItem operationInfo)
        {
            DependencyTask dependencyTask = (DependencyTask)pool.Acquire(ServiceKey.Dependency);
            try
            {
                // executionType sets the dependency scope before Run.
                dependencyTask.SetScope(executionType);
                dependencyTask.Run(cancellationToken, operationInfo);
            }
            finally
            {
                pool.Release(dependencyTask);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ICollection<ISchemaComparisonObject> GetCheckedComparisonObjects(IComparisonResult comparisonResult, IEnumerable<ComparisonPair> checkedObjects, ComparisonSide scanRevisionType, InstancePool pool, CancellationToken cancellationToken, ITaskItem operationInfo)
        {
            // This is the DatabaseComparison variant of SchemaSynchronizationTask, a different
            // type from the one GenerateRevisionItems uses, and it is pooled under its own key.
            DatabaseComparison.SchemaSynchronizationTask modelInspector = (DatabaseComparison.SchemaSynchronizationTask)pool.Acquire(ServiceKey.DatabaseComparison);

            try
            {
                modelInspector.ComparisonResult = comparisonResult;
                modelInspector.SetSelectedItems(checkedObjects);
                modelInspector.SetSourceKind(scanRevisionType);
                modelInspector.Run(cancellationToken, operationInfo);
                // The result is the task's additional dependencies for the checked pairs, not the
                // checked objects themselves.
                return modelInspector.GetAdditionalDependencies();
            }
            finally
            {
                pool.Release(modelInspector);
            }
        }
    }
}
