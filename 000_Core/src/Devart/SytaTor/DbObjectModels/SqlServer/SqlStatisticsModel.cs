namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// Statistics on columns of a table; the server makes them (system-named) for each index.
  /// </summary>
  public class SqlStatisticsModel : DbObjectModel, IDbSystemNamedObject
  {
    public SqlStatisticsModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.Statistic, name, parent, location)
    {
    }

    public bool IsSystemNamed { get; set; }
  }
}
