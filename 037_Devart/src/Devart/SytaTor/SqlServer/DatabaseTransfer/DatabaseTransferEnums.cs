/*
 * Enums for database copy or move transfers: which logins to copy, job and job-step status codes
 * whose explicit numbers leave gaps, step actions starting at 1, and a task status marked as
 * flags.
 */
using System;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  internal enum CopyLoginsMode
  {
    NotCopy,
    CopyAll,
    CopySelected
  }

  internal enum JobExecutionStatus
  {
    NotIdleOrSuspended = 0,
    Executing = 1,
    WaitingForThread = 2,
    BetweenRetries = 3,
    Idle = 4,
    Suspended = 5,
    PerformingCompletionActions = 7
  }

  internal enum JobRunStatus
  {
    Failed = 0,
    Succeeded = 1,
    Canceled = 3,
    Unknown = 5,
    Started = 6,
    StartFailed = 7,
    NotDetected = 8
  }

  internal enum JobStepActions
  {
    QuitJobReportingSuccess = 1,
    QuitJobReportingFailure = 2,
    GoToNextStep = 3,
    GoToStep = 4
  }

  internal enum JobStepStatus
  {
    Failed = 0,
    Succeeded = 1,
    Retry = 2,
    Canceled = 3,
    Unknown = 5,
    NotDetected = 6
  }

  [Flags]
  internal enum TransferDatabaseTaskStatus
  {
    NotStarted = 0,
    Failed = 1,
    Succeeded = 2,
    /// <summary>
    /// The value 3 equals Failed | Succeeded, so HasFlag(Failed) and HasFlag(Succeeded) are also
    /// true for it.
    /// </summary>
    SucceededWithErrors = 3,
    CanceledByUser = 4
  }

  internal enum TransferOperationTypes
  {
    Copy,
    Move
  }
}
