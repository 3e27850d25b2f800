namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>The kind of a SQL Server function, as the database explorer groups them.</summary>
  public enum FunctionCategory
  {
    Unknown,
    Scalar,
    Table,
    Aggregate,
    InlineTable
  }
}
