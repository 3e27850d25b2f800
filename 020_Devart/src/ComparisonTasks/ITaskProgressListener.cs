/*
 * Callbacks that report a task list for an algorithm type and the progress of single tasks.
 */
using System.Collections.Generic;
using Devart.SytaTor.SourceControl;
using TaskProgressModel;

namespace ComparisonTasks
{
	internal interface ITaskProgressListener
	{
		void OnPrepareTasks(AlgorithmType wrapper, IEnumerable<ITaskItem> tasks);
		void OnTaskProgress(ITaskItem task);
	}
}
