/*
 * Wraps a task item as a progress row so the presenter can find a row by its task reference.
 */
using Devart.SytaTor.Controls;
using TaskProgressModel;

namespace TaskViewModels
{
    class TaskItemViewModel : TaskViewModel
    {
        private ITaskItem task;

        public TaskItemViewModel(ITaskItem task)
        {
            this.task = task;
        }

        public ITaskItem GetTask()
        {
            return task;
        }
    }

}
