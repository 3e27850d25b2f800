using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Devart.SytaTor.Progress;
using Devart.Shell;

namespace Devart.SytaTor.Controls
{
	/// <summary>
	/// Represents the view model of the progress control.
	/// </summary>
	public class ProgressViewModel : IProgressControlPresenter, IProgress, IDisposable
	{
		private readonly BindingList<TaskViewModel> tasks;
		private readonly IDispatcher dispatcher;
		private readonly CancellationTokenSource cancellationTokenSource;

		private IProgressContainer parent;
		private int currentTaskNumber;
		private string title;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressViewModel"/> class.
		/// </summary>
		public ProgressViewModel(string title, IEnumerable<TaskViewModel> tasks)
		{
			dispatcher = ServiceManager.SyncInvoke;
            cancellationTokenSource = new CancellationTokenSource();
			Title = title;

			this.tasks = new BindingList<TaskViewModel>();
			this.tasks.AddRange(tasks);
		}

		/// <summary>
		/// Hides the progress and releases the resources used by the progress view model.
		/// </summary>
		public void Dispose()
		{
			// Hides the progress only if Show was called; the token source is disposed afterwards,
			// so the token must not be cancelled after Dispose.
			parent?.HideProgress();
			cancellationTokenSource.Dispose();
		}

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public string Title
		{
			get => title;
			private set => title = value;
		}

		/// <summary>
		/// Gets the <see cref="T:System.Threading.CancellationToken" /> associated with this progress.
		/// </summary>
		public CancellationToken CancellationToken => cancellationTokenSource.Token;

		/// <summary>
		/// Sets the progress.
		/// </summary>
		/// <param name="progress">The progress.</param>
		public void SetProgress(long progress)
		{
			// The comparison reads the current task outside the dispatcher, while the write is
			// marshalled to the UI thread; the value is truncated to int, so positions beyond int
			// range wrap.
			if (tasks[currentTaskNumber].Position != progress)
			{
				dispatcher.InvokeIfRequired(() => tasks[currentTaskNumber].Position = (int)progress);
			}
		}

		/// <summary>
		/// Moves to the next task.
		/// </summary>
		public void MoveToNextTask()
		{
			// Guards the index before marshalling; the increment below can still move the number
			// to Count, in which case no further task is started.
			if (currentTaskNumber >= DataSource.Count)
			{
				throw new InvalidOperationException("The task number in use should always be less than the total number of tasks available.");
			}

            // The true argument is passed through to InvokeIfRequired along with the delegate;
            // completing the task, advancing the number and starting the next must run as one unit
            // on the UI thread.
            dispatcher.InvokeIfRequired(() =>
            {
                var currentTask = tasks[currentTaskNumber];
                currentTask.Position = 0;
                currentTask.Status = TaskState.Completed;

                currentTaskNumber++;
                if (currentTaskNumber < tasks.Count)
                {
                    MakeTaskStarted();
                }
            }, true);
		}

		/// <summary>
		/// Gets a binding list that contains the delayed tasks.
		/// </summary>
		/// <value>
		/// The delayed tasks.
		/// </value>
		public IBindingList DataSource => tasks;

		/// <summary>
		/// Cancels this instance.
		/// </summary>
		public void Cancel()
		{
			cancellationTokenSource.Cancel();
		}

		/// <summary>
		/// Skips this instance.
		/// </summary>
		public void Skip()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Shows the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		public void Show(IProgressContainer parent)
		{
			// Starts the first task before the parent shows the progress, so the grid never shows
			// task zero unstarted; an empty task list throws here.
			MakeTaskStarted();
			this.parent = parent;
			this.parent.ShowProgress(this);
		}

		/// <summary>
		/// Every started task is reset to the 0..100 range at position 0, so SetProgress values are
		/// expected as percentages.
		/// </summary>
		private void MakeTaskStarted()
		{
			var task = tasks[currentTaskNumber];
			task.Minimum = 0;
			task.Maximum = 100;
			task.Status = TaskState.Started;
			task.Position = 0;
		}
	}
}
