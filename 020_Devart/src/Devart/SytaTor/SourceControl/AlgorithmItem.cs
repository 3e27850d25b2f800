/*
 * Base for one step of a source-control run. Execute stores the task descriptor, reports Started
 * and runs the derived ExecuteInternal. It then reports Completed or, on any exception, reports
 * Failed with that exception before rethrowing it. Each report goes to the listener on the
 * properties object, after the state and error are written onto the shared TaskInfo. Dispose runs
 * the virtual Dispose(bool) at most once, for cleanup in derived classes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SourceControl.Utils;
using Devart.Shell.Common;

namespace Devart.SytaTor.SourceControl
{
	internal abstract class AlgorithmItem : IDisposable
	{
		private SourceControlModel _sourceControlModel;
		private SourceControlProperties _properties;
		private TaskInfo _taskInfo;

		private bool disposed;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties)
			{
			SourceControlModel = sourceControlModel;
			Properties = properties;
			}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
			{
			// The flag stops a second Dispose call from running the derived cleanup in
			// Dispose(bool) again.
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

		protected SourceControlModel SourceControlModel
			{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
				{
				return _sourceControlModel;
				}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
				{
				_sourceControlModel = value;
				}
			}

		protected SourceControlProperties Properties
			{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
				{
				return _properties;
				}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
				{
				_properties = value;
				}
			}

		protected TaskInfo TaskInfo
			{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
				{
				return _taskInfo;
				}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
				{
				_taskInfo = value;
				}
			}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Execute(CancellationToken cancellationToken, ITaskInfo taskInfo)
			{
			// A step cancelled beforehand throws here, before TaskInfo is set or anything is
			// reported, so the listener hears nothing about it.
			cancellationToken.ThrowIfCancellationRequested();

			// Only the concrete TaskInfo type is accepted; any other ITaskInfo makes this cast
			// throw.
			TaskInfo = (TaskInfo)taskInfo;

			OnProgress(TaskState.Started);

			try
				{
				Tracer.WriteInfoLine("{0} is started", UIUtils.TaskInfoToString(taskInfo));
				ExecuteInternal(cancellationToken);
				Tracer.WriteInfoLine("{0} is done", UIUtils.TaskInfoToString(taskInfo));
				OnProgress(TaskState.Completed);
				}
			catch (Exception ex)
				{
				Tracer.WriteInfoLine("{0} is failed with {1}", UIUtils.TaskInfoToString(taskInfo), ex.Message);
				OnProgress(TaskState.Failed, ex);
				// The listener is told first, and then the same exception goes on to the caller.
				throw;
				}
			}

		protected abstract void ExecuteInternal(CancellationToken cancellationToken);

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnProgress(TaskState state, Exception exception = null)
			{
			// Without a listener, TaskInfo's State and Error are left unchanged.
			IProgressListener progressListener = Properties.ProgressListener;
			if (progressListener != null)
				{
				TaskInfo.State = state;
				TaskInfo.Error = exception;
				progressListener.OnTaskProgress(TaskInfo);
				}
			}
	}
}
