namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>An event notification: the events it sends to a Service Broker service.</summary>
  public class SqlEventNotificationModel : DbObjectModel
  {
    public SqlEventNotificationModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.EventNotification, name, null, location)
    {
    }

    public bool WithFanIn { get; set; }

    public string BrokerService { get; set; }

    public string BrokerInstance { get; set; }

    public System.Collections.Generic.List<string> Events { get; } = new System.Collections.Generic.List<string>();
  }
}
