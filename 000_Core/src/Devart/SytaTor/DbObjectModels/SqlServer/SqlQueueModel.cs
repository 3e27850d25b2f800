namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A Service Broker queue: its status, retention, activation and poison message handling.</summary>
  public class SqlQueueModel : DbObjectModel
  {
    public SqlQueueModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Queue, name, null, location)
    {
    }

    public bool ActivationStatus { get; set; }

    public bool Retention { get; set; }

    public int MaxQueueReaders { get; set; }

    public bool PoisonMessageHandling { get; set; }

    public bool QueueStatus { get; set; }

    public string ExecuteAs { get; set; }
  }
}
