namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A role of a database.</summary>
  public class SqlDatabaseRoleModel : SqlPrincipalModel, ISqlAuthorizableModel
  {
    public SqlDatabaseRoleModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.DatabaseRole, name, null, location)
    {
    }
  }
}
