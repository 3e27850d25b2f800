/*
 * Runs one source-control operation with progress reporting. Execute stores the task info and
 * reports Started. It then lets the subclass list its subtasks through AddTaskInfos and announces
 * them, runs ExecuteInternal and reports Completed. Any exception is traced, reported as Failed
 * with the exception attached, and rethrown. Progress calls are skipped when the properties hold
 * no listener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SourceControl.Utils;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;

namespace Devart.SytaTor.SourceControl
{
	internal abstract class Algorithm
	{
		protected abstract AlgorithmType AlgorithmType { get; }
		protected SourceControlModel SourceControlModel { get; set; }
		protected SourceControlProperties Properties { get; private set; }
	    protected TaskInfo TaskInfo { get; private set; }

	    protected Algorithm(SourceControlModel sourceControlModel, SourceControlProperties properties)
		{
			this.SourceControlModel = sourceControlModel;
			this.Properties = properties;
		}

		public void Execute(ActionParams actionParams, ITaskInfo taskInfo)
	    {
	        // The cast needs a TaskInfo instance; any other ITaskInfo throws InvalidCastException
	        // here, before the try block, so no Failed state is reported. A null passes the cast
	        // and only turns off task progress reports in OnTaskProgress.
	        this.TaskInfo = (TaskInfo) taskInfo;

	        try
	        {
	            OnTaskProgress(TaskState.Started);

	            var tasks = new List<ITaskInfo>();
	            this.AddTaskInfos(tasks);
	            this.OnPrepareTasks(tasks);

	            Tracer.WriteInfoLine("{0} is started", this.AlgorithmType.AlgorithmTypeToString());
	            this.ExecuteInternal(actionParams);
	            Tracer.WriteInfoLine("{0} is done", this.AlgorithmType.AlgorithmTypeToString());

	            OnTaskProgress(TaskState.Completed);
	        }
            catch (Exception e)
            {
                Tracer.WriteInfoLine("{0} is failed with '{1}'", this.AlgorithmType.ToString(), e.Message);
                OnTaskProgress(TaskState.Failed, e);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
	    }

		protected abstract void AddTaskInfos(List<ITaskInfo> tasks);

        protected void OnPrepareTasks(List<ITaskInfo> tasks)
        {
            var progress = this.Properties.ProgressListener;
            if (progress != null)
            {
                progress.OnPrepareTasks(this.AlgorithmType, tasks);
            }
        }

        /// <summary>
        /// The shared TaskInfo is changed before notifying, and Error goes back to null for every
        /// state passed without an exception.
        /// </summary>
        protected void OnTaskProgress(TaskState state, Exception exception = null)
        {
            var progress = this.Properties.ProgressListener;
            if (progress != null && this.TaskInfo != null)
            {
                this.TaskInfo.State = state;
                this.TaskInfo.Error = exception;
                progress.OnTaskProgress(this.TaskInfo);
            }
        }

		protected abstract void ExecuteInternal(ActionParams actionParams);
	}
}
