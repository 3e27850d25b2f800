namespace Devart.SytaTor.SchemaTools.CopyDatabase
{
  /// <summary>
  /// Where the copy of one database stands: not started, running, or ended (done, cancelled, failed).
  /// </summary>
  public enum FetchStatus
  {
    None,
    Start,
    Complete,
    Cancel,
    Error
  }
}
