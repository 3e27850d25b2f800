/*
 * Base for tasks that run under a shared ServiceContext and report progress while they run. Run
 * checks for cancellation, stores the item as the current status and reports a state. It then
 * calls the derived Execute and reports either success or failure with the exception, rethrowing
 * on failure. ReportState writes the state and error into the status object and passes it to the
 * scope's progress listener, or does nothing when no listener is set. Dispose calls the virtual
 * Dispose(true) once for derived cleanup.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Devart.SytaTor.Controls;
using Devart.Shell.Common;
using App.Services;
using ComparisonTasks;
using I33iNMhypN2NDABk94J;
using SourceControl.Labels;
using TaskProgressModel;
using vD2u6yh5GnpXnA8wecc;

namespace App.Tasks
{
    internal abstract class TaskBase : IDisposable
    {
        private bool disposed;

        private TaskContext context;

        private ServiceContext scope;

        /// <summary>
        /// Set from the item at the start of each Run, so ReportState needs Run to have started
        /// first.
        /// </summary>
        private SyncStep status;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskBase(TaskContext context, ServiceContext scope)
        {
            SetContext(context);
            SetScope(scope);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The flag makes Dispose(true) run at most once, even when Dispose is called many
            // times.
            if (!disposed)
            {
                Dispose(true);
            }

            disposed = true;
            GC.SuppressFinalize(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected TaskContext GetContext()
        {
            return context;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetContext(TaskContext value)
        {
            context = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ServiceContext GetScope()
        {
            return scope;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetScope(ServiceContext value)
        {
            scope = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SyncStep GetStatus()
        {
            return status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetStatus(SyncStep value)
        {
            status = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Run(CancellationToken token, ITaskItem item)
        {
            // Cancellation is checked only here, before any state is reported; Execute must check
            // the token itself for cancellation during the work.
            token.ThrowIfCancellationRequested();
            // The item is cast through object, so Run expects the ITaskItem passed in to be a
            // SyncStep.
            SetStatus((SyncStep)(object)item);
            ReportState((TaskState)1, null);
            try
            {
                Tracer.WriteInfoLine("{0} is started", new object[1] { SourceControlLabels.rvUSifxXD4(item) });
                Execute(token);
                Tracer.WriteInfoLine("{0} is done", new object[1] { SourceControlLabels.rvUSifxXD4(item) });
                ReportState((TaskState)2, null);
            }
            catch (Exception ex)
            {
                Tracer.WriteInfoLine("{0} is failed with {1}", new object[2] { SourceControlLabels.rvUSifxXD4(item), ex.Message });
                // The failure report carries the exception, which the listener receives through
                // the status object.
                ReportState((TaskState)3, ex);
                // A bare throw keeps the original stack trace after the failure has been logged
                // and reported.
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ReportState(TaskState state, Exception error = null)
        {
            ITaskProgressListener listener = GetScope().GetProgress();
            // With no listener, the status object is not updated at all, so its state and error
            // keep their earlier values.
            if (listener != null)
            {
                // State and error are written into the same status object before the listener is
                // called, so the listener sees both together.
                GetStatus().duqdRAUa4W(state);
                GetStatus().lXRdmLxi3N(error);
                listener.OnTaskProgress(GetStatus());
            }
        }

        /// <summary>
        /// Does the task's work; any exception from it is reported as a failure by Run and then
        /// passed on to the caller.
        /// </summary>
        protected abstract void Execute(CancellationToken token);
    }
}
