/*
 * Reads database roles and application roles, building the matching model for each row. GetQuery
 * uses sys.database_principals on SQL Server 2005 and later and dbo.sysusers on older servers.
 * Both queries return name, default schema, owner name and an is_application flag; the older query
 * always gives a NULL default schema. Read uses the flag to choose which model type to build and
 * which extra property to set.
 */
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using MetadataQueries.Base;

namespace DatabaseRoles
{
  internal class DatabaseRoleLoader : DatabaseChildQuery
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public DatabaseRoleLoader()
      : base("Role")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string filter)
    {
      // Principals of type R and A are kept, and is_application becomes 1 only for type A.
      if (this.IsSql2005OrLater())
        return "SELECT\r\n  p.name AS name,\r\n  p.default_schema_name AS default_schema_name,\r\n  owners.name AS principal_name,\r\n  CASE WHEN RTRIM(p.type) = 'A' THEN 1 ELSE 0 END AS is_application\r\nFROM sys.database_principals p WITH(NOLOCK)\r\n  LEFT JOIN sys.database_principals AS owners WITH(NOLOCK) ON p.owning_principal_id = owners.principal_id\r\nWHERE RTRIM(p.type) in ('R', 'A')\r\nORDER BY p.name";
      return "SELECT\r\n  rl.name AS name,\r\n  NULL AS default_schema_name,\r\n  ou.name AS principal_name,\r\n  rl.isapprole AS is_application\r\nFROM dbo.sysusers AS rl WITH (NOLOCK)\r\n  INNER JOIN dbo.sysusers ou WITH (NOLOCK) ON ou.uid = rl.altuid\r\nWHERE rl.issqlrole = 1 OR rl.isapprole = 1\r\nORDER BY rl.name";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      bool isApplication = reader.GetBoolean(reader.GetOrdinal("is_application"));
      Devart.SytaTor.DbObjectModels.ObjectModelName objectName = new Devart.SytaTor.DbObjectModels.ObjectModelName(this.Context.NameConverter);
      if (isApplication)
      {
        SqlApplicationRoleModel model = new SqlApplicationRoleModel(objectName, this.CreateDatabaseObjectModelConnectionInfo());
        // Application roles get a default schema, falling back to an empty string when the column
        // has no value. No owner is set for them.
        this.SetDefaultSchema(model, DataReaderHelper.GetValueOrDefault<string>(reader, "default_schema_name", string.Empty));
        this.Read(model, reader);
      }
      else
      {
        SqlDatabaseRoleModel model = new SqlDatabaseRoleModel(objectName, this.CreateDatabaseObjectModelConnectionInfo());
        // Database roles get an owner instead, with a missing owner name falling back to null.
        this.SetOwner(model, DataReaderHelper.GetValueOrDefault<string>(reader, "principal_name", null));
        this.Read(model, reader);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetOwner(SqlDatabaseRoleModel role, string ownerName)
    {
      // A null or empty name leaves Owner unset, so a role without a known owner carries no
      // reference.
      if (string.IsNullOrEmpty(ownerName))
        return;
      // The owner may be a user, a database role or an application role, so the reference is
      // created with all three types combined.
      role.Owner = this.CreateReferenceByName(ownerName, DbObjectType.User | DbObjectType.DatabaseRole | DbObjectType.ApplicationRole, (string) null);
    }
  }
}
