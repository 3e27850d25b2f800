namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A remote service binding: the remote service and the user whose certificate it uses.</summary>
  public class SqlRemoteServiceBindingModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlRemoteServiceBindingModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.RemoteServiceBinding, name, null, location)
    {
    }

    public string Service { get; set; }

    public bool IsAnonymous { get; set; }
  }
}
