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

    public string Permission { get; set; }

    public PermissionState State { get; set; }

    public IDbObjectReference Owner
    {
      get { return GetReference("Owner"); }
      set { SetReference("Owner", value); }
    }

    public IDbObjectReference Target
    {
      get { return GetReference("Target"); }
      set { SetReference("Target", value); }
    }

    public IDbObjectReference TargetColumn
    {
      get { return GetReference("TargetColumn"); }
      set { SetReference("TargetColumn", value); }
    }
  }
}
