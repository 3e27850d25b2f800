namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The FILESTREAM access a database allows to non-transacted callers.</summary>
  public enum NonTransactedAccess
  {
    Off,
    ReadOnly,
    Full
  }
}
