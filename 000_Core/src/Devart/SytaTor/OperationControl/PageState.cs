namespace Devart.SytaTor.OperationControl
{
  /// <summary>
  /// The state of an object editor's page: not yet filled from the object, showing it, or unusable
  /// (its object failed to load).
  /// </summary>
  public enum PageState
  {
    NotLoaded,
    Valid,
    Invalid
  }
}
