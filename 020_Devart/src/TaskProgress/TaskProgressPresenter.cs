/*
 * Mirrors a provider's task tree in a BindingList of rows shown by a ProgressControl. The provider
 * calls the ITaskProgressListener methods, which may arrive off the UI thread. Each method
 * therefore builds its work as a delegate and runs it through SyncInvoke.Invoke when required, or
 * directly otherwise. OnPrepareTasks rebuilds the rows for a top-level batch, while OnTaskProgress
 * updates one row's status, image and error text and folds deeper tasks into their parent's row. A
 * finished root task shows OK only if the finish flag is set.
 */
using System;
using Devart.SytaTor.SourceControl;
using System.Linq;
using System.Drawing;
using Devart.SytaTor.Controls;
using System.ComponentModel;
using System.Windows.Forms;
using ComparisonTasks;
using SourceControl.Labels;
using TaskProgressModel;
using TaskViewModels;
using wtkCdOAcxBsrgdpY8a;
using zG920XhJaa0J9AZ7Iy8;

namespace TaskProgress
{
    class TaskProgressPresenter : ITaskProgressListener, IProgressControlPresenter
    {
        private ProgressControl progressControl = null;
        private Image pendingImage = null;
        private Image successImage = null;
        private Image errorImage = null;
        private Image loadingImage = null;
        private BindingList<TaskViewModel> dataSource = null;
        private bool finishAllowed = false;
        private BaseProvider sourceControl = null;

        public BindingList<TaskViewModel> DataSource
        {
            get { return dataSource; }
            private set { dataSource = value; }
        }

        /// <summary>
        /// The control and this presenter reference each other through control.Presenter; pending
        /// rows get no image because pendingImage stays null.
        /// </summary>
        public TaskProgressPresenter(ProgressControl control, BaseProvider service) : base()
        {
            this.DataSource = new BindingList<TaskViewModel>();
            this.progressControl = control;
            control.Presenter = this;
            this.SourceControl = service;
            pendingImage = null;
            successImage = Devart.Shell.ServiceManager.Images.GetImage(4303);
            errorImage = Devart.Shell.ServiceManager.Images.GetImage(22);
            loadingImage = Devart.SytaTor.SourceControl.Properties.Resources.loading;
        }

        public bool IsFinishAllowed()
        {
            return finishAllowed;
        }

        internal void SetFinishAllowed(bool value)
        {
            finishAllowed = value;
        }

        /// <summary>
        /// True only when every row is Success; for an empty list All returns true.
        /// </summary>
        public bool AllTasksCompleted()
        {
            return DataSource.All(item => item.Status == TaskState.Success);
        }

        BaseProvider SourceControl
        {
            get { return sourceControl; }
            set { sourceControl = value; }
        }

        /// <summary>
        /// Cancel is turned off on the control before the provider's TRhC9NA65Y is called.
        /// </summary>
        public void Cancel()
        {
            progressControl.CancelEnabled = false;
            this.SourceControl.TRhC9NA65Y();
        }

        void ITaskProgressListener.OnPrepareTasks(
            AlgorithmType algorithmType, System.Collections.Generic.IEnumerable<ITaskItem> tasks)
        {
            // An empty batch returns at once and leaves the current rows in place.
            if (tasks.Count() == 0)
            {
                return;
            }
            var action = new MethodInvoker(() => {
                // A batch holding any task with a grandparent is ignored, so only tasks directly
                // under a root replace the rows.
                if (tasks.Any(t => t.Parent().Parent() != null))
                {
                    return;
                }
                progressControl.CancelEnabled = true;
                this.progressControl.Title = SourceControlLabels.GetAlgorithmTypeName(algorithmType);
                // BeginUpdate and EndUpdate bracket the rebuild, and the finally block runs
                // EndUpdate even if building a row throws.
                this.progressControl.BeginUpdate();
                try
                {
                    this.DataSource.Clear();
                    foreach (var item in tasks)
                    {
                        var viewModel = new TaskItemViewModel(item);
                        viewModel.Description = SourceControlLabels.rvUSifxXD4(item);
                        viewModel.Image = pendingImage;
                        this.DataSource.Add(viewModel);
                    }
                }
                finally
                {
                    this.progressControl.EndUpdate();
                }
            });

            // Invoke is synchronous, so the rows are in place before this callback returns.
            if (Devart.Shell.ServiceManager.SyncInvoke.InvokeRequired)
            {
                Devart.Shell.ServiceManager.SyncInvoke.Invoke(action, null);
            }
            else
            {
                action();
            }
        }

        void ITaskProgressListener.OnTaskProgress(ITaskItem taskInfo)
        {
            var action = new MethodInvoker(() => {

                // A root task has no row of its own; it only shows OK, and only when finishing is
                // allowed and it ended in Success or Error.
                if (taskInfo.Parent() == null)
                {
                    if (IsFinishAllowed())
                    {
                        if (taskInfo.State() == TaskState.Success || taskInfo.State() == TaskState.Error)
                        {
                            progressControl.SetOkVisible();
                        }
                    }
                    return;
                }
                // A task two levels down reports on its parent's row: with root R, step S under R
                // and sub-step X under S, X updates S's row.
                ITaskItem activeTask = taskInfo;
                if (activeTask.Parent().Parent() != null)
                {
                    activeTask = taskInfo.Parent();
                }

                var model = DataSource.FirstOrDefault(m => ((TaskItemViewModel)m).GetTask() == activeTask);
                // Rows are matched to tasks by reference. InProgress and Error from a sub-step
                // update the parent's row, but Success counts only when the step itself reports
                // it, so X succeeding leaves S loading until S succeeds. Any other state changes
                // nothing.
                if (taskInfo.State() == TaskState.InProgress)
                {
                    model.Status = taskInfo.State();
                    model.Image = loadingImage;
                }
                else if (taskInfo.State() == TaskState.Success && taskInfo.Parent().Parent() == null)
                {
                    model.Status = taskInfo.State();
                    model.Image = successImage;
                }
                else if (taskInfo.State() == TaskState.Error)
                {
                    model.Status = taskInfo.State();
                    model.Image = errorImage;
                    // The error text is set only if the task carries an exception.
                    if (taskInfo.Error() != null)
                    {
                        model.ProgressDescription = taskInfo.Error().Message;
                    }
                }
            });

            if (Devart.Shell.ServiceManager.SyncInvoke.InvokeRequired)
            {
                Devart.Shell.ServiceManager.SyncInvoke.Invoke(action, null);
            }
            else
            {
                action();
            }
        }
    }
}
