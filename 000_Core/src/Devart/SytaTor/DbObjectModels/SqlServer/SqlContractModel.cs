namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A Service Broker contract: each message type and who may send it.</summary>
  public class SqlContractModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlContractModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Contract, name, null, location)
    {
    }

    public System.Collections.Generic.Dictionary<string, SendByType> MessageUsages { get; } = new System.Collections.Generic.Dictionary<string, SendByType>();
  }
}
