/*
 * Base for runners that wrap one algorithm run with progress reporting and tracing. Run stores the
 * given item as the current SyncStep and reports Running. It lets the subclass fill a task list
 * through CreateTasks and announces the list via PrepareTasks, then calls Execute and reports
 * Completed. Any exception is traced, reported as Failed and rethrown. Progress reaches the
 * listener from GetOptions().GetProgress() only when both the listener and the current step exist.
 */
using System;
using Devart.SytaTor.SourceControl;
using System.Collections.Generic;
using Devart.SytaTor.Controls;
using Devart.Shell.Common;


namespace Tasks.Runners
{
	internal abstract class TaskRunnerBase
	{
		private App.Services.ServiceContext options;

		private TaskContext context;

		/// <summary>
		/// Current step for this run; each Run call replaces it, and ReportProgress reads it.
		/// </summary>
		private SyncStep progress;

		/// <summary>
		/// Тип задачи
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected abstract AlgorithmType GetTaskKind();

		/// <summary>
		/// Подготовка тасков.
		/// </summary>
		protected abstract void CreateTasks(List<TaskProgressModel.ITaskItem> tasks);

		protected abstract void Execute(ActionParameters parameters);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected TaskRunnerBase(TaskContext context, App.Services.ServiceContext options)
		{
			SetContext(context);
			SetOptions(options);
		}

		/// <summary>
		/// ApplicationContext.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		protected App.Services.ServiceContext GetOptions()
		{
			return options;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		private void SetOptions(App.Services.ServiceContext value)
		{
			options = value;
		}

		/// <summary>
		/// Контроллер.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		protected TaskContext GetContext()
		{
			return context;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		protected void SetContext(TaskContext value)
		{
			context = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		protected SyncStep GetProgress()
		{
			return progress;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		private void SetProgress(SyncStep value)
		{
			progress = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Run(ActionParameters parameters, TaskProgressModel.ITaskItem task)
		{
			// The cast runs before the try block, so an item that is not a SyncStep throws
			// InvalidCastException without a Failed report.
			SetProgress((SyncStep)task);
			try
			{
				ReportProgress(TaskState.Running);
				var list = new List<TaskProgressModel.ITaskItem>();
				// CreateTasks fills the list before PrepareTasks, so the listener receives the
				// complete list ahead of Execute.
				CreateTasks(list);
				PrepareTasks(list);
				Tracer.WriteInfoLine("{0} is started", SourceControl.Labels.SourceControlLabels.GetAlgorithmTypeName(GetTaskKind()));
				Execute(parameters);
				Tracer.WriteInfoLine("{0} is done", SourceControl.Labels.SourceControlLabels.GetAlgorithmTypeName(GetTaskKind()));
				ReportProgress(TaskState.Completed);
			}
			catch (Exception e)
			{
				// This trace uses the enum name from ToString, unlike the label lookup used in the
				// start and done lines.
				Tracer.WriteInfoLine("{0} is failed with '{1}'", GetTaskKind().ToString(), e.Message);
				ReportProgress(TaskState.Failed, e);
				// A bare throw keeps the original stack trace, so callers see the failure after
				// listeners have been told of it.
				throw;
			}
		}

		/// <summary>
		/// Оповестить всех слушателей.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void PrepareTasks(List<TaskProgressModel.ITaskItem> tasks)
		{
			var listener = GetOptions().GetProgress();
			// With no listener, the prepared list is not announced anywhere.
			listener?.OnPrepareTasks(GetTaskKind(), tasks);
		}

		/// <summary>
		/// Оповестить всех слушателей.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void ReportProgress(TaskState state, Exception error = null)
		{
			var listener = GetOptions().GetProgress();
			if (listener != null && GetProgress() != null)
			{
				// Running and Completed pass a null error, so lXRdmLxi3N receives null on those
				// reports; only Failed carries the exception.
				GetProgress().duqdRAUa4W(state);
				GetProgress().lXRdmLxi3N(error);

				listener.OnTaskProgress(GetProgress());
			}
		}
	}
}
