namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A key of a database (asymmetric or symmetric): its provider, the key name there and whether it is created or opened.</summary>
  public class SqlCryptographicKeyModel : DbObjectModel, ISqlAuthorizableModel
  {
    protected SqlCryptographicKeyModel(DbObjectType type, string name, IDbObjectReference parent = null, ILocation location = null)
      : base(type, name, parent, location)
    {
    }

    public string ProviderKeyName { get; set; }

    public CreationDisposition Disposition { get; set; }
  }
}
