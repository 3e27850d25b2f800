/*
 * Read-only view of one task: its key, start and finish sides, algorithm, parent task, state and
 * error.
 */
using System;
using Devart.SytaTor.SourceControl;
using Devart.SytaTor.Controls;

namespace TaskProgressModel
{
	internal interface ITaskItem
	{
		ServiceKey TaskId {get;}
		ComparisonSide Started {get;}
		ComparisonSide Finished {get;}
		AlgorithmType Context {get;}
		ITaskItem Parent {get;}
		TaskState State {get;}
		Exception Error {get;}
	}
}
