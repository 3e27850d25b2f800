/*
 * Callback contract through which a source control reports the tasks it prepares for an operation
 * and the progress of each task; DocumentViewPresenter assigns its progress presenter here.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.SourceControl
{
	internal interface IProgressListener
	{
		void OnPrepareTasks(AlgorithmType algorithmType, IEnumerable<ITaskInfo> tasks);

		void OnTaskProgress(ITaskInfo taskInfo);
	}
}
