namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>An application role of a database.</summary>
  public class SqlApplicationRoleModel : DbObjectModel
  {
    public SqlApplicationRoleModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.ApplicationRole, name, null, location)
    {
    }

    public string Password { get; set; }

    private IDbObjectReference defaultSchema;

    /// <summary>The reference set here, or else the one described "DefaultSchema".</summary>
    public IDbObjectReference DefaultSchema
    {
      get { return defaultSchema ?? GetReference("DefaultSchema"); }
      set { defaultSchema = SwapReference(DefaultSchema, value); }
    }
  }
}
