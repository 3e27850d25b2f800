using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A user or role of a database, with the permissions granted to it.
  /// </summary>
  public class SqlPrincipalModel : DbObjectModel
  {
    private readonly List<SqlPermissionModel> permissions = new List<SqlPermissionModel>();

    public SqlPrincipalModel(DbObjectType type, string name, IDbObjectReference parent = null, ILocation location = null)
      : base(type, name, parent, location)
    {
    }

    public IList<SqlPermissionModel> Permissions { get { return permissions; } }

    public void AddPermission(SqlPermissionModel permission)
    {
      if (!permissions.Contains(permission))
        permissions.Add(permission);
    }
  }
}
