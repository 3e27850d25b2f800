namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A Service Broker message type and the validation of its messages.</summary>
  public class SqlMessageTypeModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlMessageTypeModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.MessageType, name, null, location)
    {
    }

    public MessageValidationType ValidationType { get; set; }

    public IDbObjectReference ValidationSchema
    {
      get { return GetReference("ValidationSchema"); }
      set { SetReference("ValidationSchema", value); }
    }
  }
}
