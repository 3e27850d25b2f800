namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A permission granted or denied to a principal, its "Grantee" reference.
  /// </summary>
  public class SqlPermissionModel : DbObjectModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlPermissionModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlPermissionModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.Permission, name, parent, location)
    {
    }

    public IDbObjectReference Grantee
    {
      get { return GetReference("Grantee"); }
      set { SetReference("Grantee", value); }
    }
  }
}
