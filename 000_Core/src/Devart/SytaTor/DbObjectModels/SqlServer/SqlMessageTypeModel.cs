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

    private IDbObjectReference validationSchema;

    /// <summary>The reference set here, or else the one described "ValidationSchema".</summary>
    public IDbObjectReference ValidationSchema
    {
      get { return validationSchema ?? GetReference("ValidationSchema"); }
      set { validationSchema = SwapReference(ValidationSchema, value); }
    }
  }
}
