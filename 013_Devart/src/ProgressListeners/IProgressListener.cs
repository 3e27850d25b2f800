/*
 * Callback contract for reporting progress of a database copy task.
 */
namespace ProgressListeners
{
	internal interface IProgressListener
	{
		void OnProgress(DatabaseCopyTask task, OperationProgress progress);
	}
}
