namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A Service Broker route.</summary>
  public class SqlRouteModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlRouteModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Route, name, null, location)
    {
    }

    public string ServiceName { get; set; }

    public string BrokerInstance { get; set; }

    public int Lifetime { get; set; }

    public string Address { get; set; }

    public string MirrorAddress { get; set; }
  }
}
