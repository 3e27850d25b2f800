namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server schema (the test manager reads each test class as one).
  /// </summary>
  public class SqlSchemaModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlSchemaModel(ILocation location)
      : base(DbObjectType.Schema, string.Empty, location: location)
    {
    }
  }
}
