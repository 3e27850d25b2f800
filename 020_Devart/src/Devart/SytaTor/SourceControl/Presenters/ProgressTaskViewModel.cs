/*
 * A progress row that keeps the ITaskInfo it was built from, so OnTaskProgress can match it.
 */
namespace Devart.SytaTor.SourceControl.Presenters {
	using Devart.SytaTor.SourceControl;
	using Devart.SytaTor.Controls;

	internal class ProgressTaskViewModel : TaskViewModel {
		public ProgressTaskViewModel(ITaskInfo task) {
			Task = task;
		}

		public ITaskInfo Task { get; private set; }
	}
}
