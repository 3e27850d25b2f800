namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A Service Broker conversation priority.</summary>
  public class SqlBrokerPriorityModel : DbObjectModel
  {
    public SqlBrokerPriorityModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.BrokerPriority, name, null, location)
    {
    }

    public int PriorityLevel { get; set; }

    public string RemoteService { get; set; }
  }
}
