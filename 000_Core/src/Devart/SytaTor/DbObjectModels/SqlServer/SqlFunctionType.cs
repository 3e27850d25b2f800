namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The kind of a SQL Server function (its sys.objects type code).</summary>
  public enum SqlFunctionType
  {
    Scalar,
    InlineTable,
    Table,
    ClrScalar,
    ClrTable,
    Aggregate
  }
}
