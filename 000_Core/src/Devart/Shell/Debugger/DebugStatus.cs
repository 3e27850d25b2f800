namespace Devart.Shell.Debugger
{
  /// <summary>The state of a debug session.</summary>
  public enum DebugStatus
  {
    None,
    Debugging,
    Step,
    Break,
    StepBreakpoint,
    DataBreak,
    Paused,
    Pausing,
    ExecutionSuspended,
    Completed,
    Terminated,
    Dead,
    Error
  }
}
