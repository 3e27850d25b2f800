namespace Devart.SytaTor
{
  /// <summary>
  /// What a hierarchy does after an error while it loads nodes, as the error's handler chooses.
  /// </summary>
  public enum HierarchyErrorAction
  {
    Abort,
    Retry,
    Ignore,
    IgnoreAll,
    Continue,
    Stop,
    Cancel
  }
}
