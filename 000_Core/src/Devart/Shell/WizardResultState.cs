namespace Devart.Shell
{
  /// <summary>How a wizard's run ended (WizardResult.State).</summary>
  public enum WizardResultState
  {
    Undefined = 0,
    Finish,
    Canceled,
    Failed,

    /// <summary>Flag added to the state when the execution that the wizard started failed.</summary>
    ExecutionFailed = 4,

    /// <summary>Flag added to the state when the execution that the wizard started was canceled.</summary>
    ExecutionCanceled = 8,

    /// <summary>The run finished, with warnings to show.</summary>
    Warning = 16,
    /// <summary>The names the test support's wizards give the same states.</summary>
    Success = Finish,
    Succeeded = Finish,
    WizardFinishedSuccesfully = Finish,
    Normal = Finish,
    Error = Failed,
    WizardFinishedWithError = Failed,
    ExecutionFailded = ExecutionFailed,

    /// <summary>The run was stopped by the user (a second name of ExecutionCanceled).</summary>
    Abort = ExecutionCanceled,

    /// <summary>The run failed (a second name of ExecutionFailed).</summary>
    Failure = ExecutionFailed,

    /// <summary>The names 020's link wizard gives a failed and a canceled run.</summary>
    ExceptionOccurred = ExecutionFailed,
    AbortedByUser = ExecutionCanceled
  }
}
