/*
 * Mirrors the progress of a source-control algorithm in a ProgressControl. OnPrepareTasks fills
 * DataSource with one row per child of the root task. OnTaskProgress later finds the matching row
 * and updates its status and image, or, for the root task itself, updates the status bar and the
 * OK button. Both callbacks run their work on the UI thread through ServiceManager.SyncInvoke, so
 * they can be called from a worker thread. Cancel disables the control's cancel button and
 * forwards the request to SourceControl.
 */
namespace Devart.SytaTor.SourceControl.Presenters {
	using Devart.SytaTor.Controls;
	using Devart.SytaTor.SourceControl;
	using Devart.SytaTor.SourceControl.Utils;
	using Devart.SytaTor.UI;
	using Devart.Shell;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	internal class ProgressControlPresenter : IProgressListener, IProgressControlPresenter {
		private ProgressControl _progressControl;
		/// <summary>
		/// Null, so freshly prepared rows start without an image.
		/// </summary>
		private Image _progressControl_ProgressBarColor;
		private Image _progressControl_Image_Complited;
		private Image _progressControl_Image_Error;
		private Image _progressControl_Image_Canceled;

		public ProgressControlPresenter(ProgressControl view, SourceControl sourceControl) {
			DataSource = new BindingList<TaskViewModel>();
			_progressControl = view;
			view.Presenter = this;
			SourceControl = sourceControl;
			_progressControl_ProgressBarColor = null;
			_progressControl_Image_Complited = ServiceManager.Images.GetImage(70);
			_progressControl_Image_Error = ServiceManager.Images.GetImage(20);
			// Shown on rows whose task is in the Started state.
			_progressControl_Image_Canceled = UiUtils.LoadingCircle;
		}

		public BindingList<TaskViewModel> DataSource { get; private set; }
		public bool ShowOk { get; internal set; }
		/// <summary>
		/// True for an empty list, since All over no items returns true.
		/// </summary>
		public bool AllTasksComplited { get { return DataSource.All(item => item.Status == TaskState.Completed); }  }
		private SourceControl SourceControl { get; set; }

		public void Cancel() {
			// Disabled first so the button cannot be pressed again while cancellation runs.
			_progressControl.CancelEnabled = false;
			SourceControl.CancelIfRunning();
		}

		#region IProgressListener implementation

		void IProgressListener.OnPrepareTasks(AlgorithmType algorithmType, IEnumerable<ITaskInfo> tasks) {
			if (tasks.Count() == 0) {
				return;
			}
			MethodInvoker mi = new MethodInvoker(delegate() {
				// A batch that holds any nested task (one whose parent has a parent) leaves the
				// list unchanged. Only batches of root children rebuild it.
				if (tasks.Any(t => t.Parent.Parent != null)) {
					return;
				}
				_progressControl.CancelEnabled = true;
				_progressControl.Title = UIUtils.AlgorithmTypeToString(algorithmType);
				// EndUpdate sits in finally so the control resumes updating even if building a row
				// throws.
				_progressControl.BeginUpdate();
				try {
					DataSource.Clear();
					foreach (ITaskInfo task in tasks) {
						var progressTaskViewModel = new ProgressTaskViewModel(task);
						progressTaskViewModel.Description = UIUtils.TaskInfoToString(task);
						progressTaskViewModel.Image = _progressControl_ProgressBarColor;
						DataSource.Add(progressTaskViewModel);
					}
				}
				finally {
					_progressControl.EndUpdate();
				}
			});
			if (ServiceManager.SyncInvoke.InvokeRequired) {
				ServiceManager.SyncInvoke.Invoke(mi, null);
			} else {
				mi();
			}
		}

		void IProgressListener.OnTaskProgress(ITaskInfo taskInfo) {
			MethodInvoker mi = new MethodInvoker(delegate {

				if (taskInfo.Parent == null) {
					if (taskInfo.State == TaskState.Failed || taskInfo.State == TaskState.Completed) {
						if (ShowOk) {
							_progressControl.SetOkVisible();
						}
						ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
					} else if (taskInfo.State == TaskState.Started) {
						ServiceManager.StatusBar.SetText(UIUtils.GetAlgorithmStatusText(taskInfo.AlgorithmType));
					}
					return;
				}
				ITaskInfo activeTask = taskInfo;
				// A grandchild's progress is shown on its parent's row, the row created by
				// OnPrepareTasks. That row must exist, since a null result would throw below.
				if (activeTask.Parent.Parent != null) {
					activeTask = taskInfo.Parent;
				}
				TaskViewModel taskViewModel = DataSource.FirstOrDefault(m => ((ProgressTaskViewModel)m).Task == activeTask);

				if (taskInfo.State == TaskState.Started) {
					taskViewModel.Status = taskInfo.State;
					taskViewModel.Image = _progressControl_Image_Canceled;
				} else if (taskInfo.State == TaskState.Completed && taskInfo.Parent.Parent == null) {
					taskViewModel.Status = taskInfo.State;
					taskViewModel.Image = _progressControl_Image_Complited;
				} else if (taskInfo.State == TaskState.Failed) {
					taskViewModel.Status = taskInfo.State;
					taskViewModel.Image = _progressControl_Image_Error;
					if (taskInfo.Error != null) {
						taskViewModel.ProgressDescription = taskInfo.Error.Message;
					}
				}
			});
			if (ServiceManager.SyncInvoke.InvokeRequired) {
				ServiceManager.SyncInvoke.Invoke(mi, null);
			} else {
				mi();
			}
		}

		#endregion
	}
}
