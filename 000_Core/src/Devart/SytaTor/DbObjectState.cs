namespace Devart.SytaTor
{
  /// <summary>
  /// Where a database object stands against the server: new (not created yet), unchanged, or only declared.
  /// </summary>
  public enum DbObjectState
  {
    None,
    New,
    Created,
    Unchanged,
    Declared,
    Partial,
    Transient,
    Unbuilded
  }
}
