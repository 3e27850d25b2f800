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

    private IDbObjectReference grantee;

    /// <summary>The reference set here, or else the one described "Grantee".</summary>
    public IDbObjectReference Grantee
    {
      get { return grantee ?? GetReference("Grantee"); }
      set { grantee = SwapReference(Grantee, value); }
    }

    public string Permission { get; set; }

    public PermissionState State { get; set; }

    private IDbObjectReference owner;

    /// <summary>The reference set here, or else the one described "Owner".</summary>
    public IDbObjectReference Owner
    {
      get { return owner ?? GetReference("Owner"); }
      set { owner = SwapReference(Owner, value); }
    }

    private IDbObjectReference target;

    /// <summary>The reference set here, or else the one described "Target".</summary>
    public IDbObjectReference Target
    {
      get { return target ?? GetReference("Target"); }
      set { target = SwapReference(Target, value); }
    }

    private IDbObjectReference targetColumn;

    /// <summary>The reference set here, or else the one described "TargetColumn".</summary>
    public IDbObjectReference TargetColumn
    {
      get { return targetColumn ?? GetReference("TargetColumn"); }
      set { targetColumn = SwapReference(TargetColumn, value); }
    }
  }
}
