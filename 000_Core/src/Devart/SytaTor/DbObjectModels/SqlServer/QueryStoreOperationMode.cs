namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>What the query store of a database does.</summary>
  public enum QueryStoreOperationMode
  {
    ReadWrite,
    ReadOnly
  }
}
