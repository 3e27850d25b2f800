namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The state of one database in a database action (attach, detach, copy, edit) as its grid shows it. The
  /// versions of the actions name the same state differently; each state gives its other names.
  /// </summary>
  public enum OperationStatus
  {
    /// <summary>Nothing done yet.</summary>
    Unknown,
    NotStarted = Unknown,
    New = Unknown,
    NeedAction = Unknown,
    Waiting = Unknown,

    /// <summary>Queued for the run.</summary>
    Processing,
    Pending = Processing,

    /// <summary>Handed to the executor (the attach presenter's queued state, the detach presenter's running one).</summary>
    Executing,

    /// <summary>Its script is running.</summary>
    Active,
    InProgress = Active,
    Running = Active,
    Progress = Active,

    Success,
    OK = Success,
    Done = Success,
    Finished = Success,

    Error,
    Failed = Error,

    Fault,

    Warning
  }
}
