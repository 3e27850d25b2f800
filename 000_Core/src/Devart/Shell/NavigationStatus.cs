namespace Devart.Shell
{
  /// <summary>
  /// How a navigation ended. Some answers have several names, as the callers use them.
  /// </summary>
  public enum NavigationStatus
  {
    /// <summary>Nothing is known yet.</summary>
    Undefined = 0,

    /// <summary>The target was found and shown.</summary>
    Success = 1,
    Ok = Success,
    OK = Success,

    /// <summary>The navigation failed.</summary>
    Failure = 2,
    Failed = Failure,
    Error = Failure,
    SomethingWentWrong = Failure,

    /// <summary>The object of the path does not exist.</summary>
    ObjectNotFound = 3,
    NoData = ObjectNotFound,

    /// <summary>No navigable handles the path.</summary>
    NotSupported = 4,
    ModuleNotSupport = NotSupported,
    UnsupportedObjectType = NotSupported,

    /// <summary>The feature that would show the target is not available.</summary>
    FeatureNotAvailable = 5,

    /// <summary>Too many objects matched.</summary>
    LimitReached = 6,

    /// <summary>The target cannot be shown now.</summary>
    Locked = 7,
    NavigationBlocked = Locked,

    /// <summary>The navigation goes on asynchronously; the result comes through the callback.</summary>
    InProgress = 8,
    Pending = InProgress,

    /// <summary>The user cancelled the navigation.</summary>
    Canceled = 9,
    Cancel = Canceled
  }
}
