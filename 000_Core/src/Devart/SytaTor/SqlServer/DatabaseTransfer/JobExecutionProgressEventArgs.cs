using System;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>News of a running copy database job: its run status, the step it is at (none for the job as a whole) and an error.</summary>
  internal class JobExecutionProgressEventArgs : EventArgs
  {
    public JobExecutionProgressEventArgs(JobRunStatus runStatus, JobStep currentStep = null, Exception exception = null)
    {
      RunStatus = runStatus;
      CurrentStep = currentStep;
      Exception = exception;
    }

    public JobRunStatus RunStatus { get; private set; }

    public JobStep CurrentStep { get; private set; }

    public Exception Exception { get; private set; }
  }
}
