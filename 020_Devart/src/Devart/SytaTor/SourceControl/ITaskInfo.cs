/*
 * Read-only view of one task: its step and operation kinds, the source type on sides A and B, its
 * state, any error, and a Parent link that lets tasks nest.
 */
using System;
using Devart.SytaTor.Controls;

namespace Devart.SytaTor.SourceControl
{
	internal interface ITaskInfo
	{
		AlgorithmItemType AlgorithmItemType { get; }

		DataSourceType SourceTypeA { get;  }

		DataSourceType SourceTypeB { get;  }

		AlgorithmType AlgorithmType { get; }

		ITaskInfo Parent { get; }

		TaskState State { get; }

		Exception Error { get; }
	}
}
