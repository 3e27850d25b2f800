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

    public IDbObjectReference DefaultSchema
    {
      get { return GetReference("DefaultSchema"); }
      set { SetReference("DefaultSchema", value); }
    }
  }
}
