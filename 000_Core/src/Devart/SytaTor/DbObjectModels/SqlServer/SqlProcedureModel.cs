namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server stored procedure (the test manager reads each test as one).
  /// </summary>
  public class SqlProcedureModel : DbObjectModel
  {
    public SqlProcedureModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Procedure, name, location: location)
    {
    }
  }
}
