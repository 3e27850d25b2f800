namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server view.
  /// </summary>
  public class SqlViewModel : DbObjectModel
  {
    public SqlViewModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.View, name, parent, location)
    {
    }
  }
}
