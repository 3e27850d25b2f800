namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A Service Broker service: its queue and contracts.</summary>
  public class SqlServiceModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlServiceModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Service, name, null, location)
    {
    }
  }
}
