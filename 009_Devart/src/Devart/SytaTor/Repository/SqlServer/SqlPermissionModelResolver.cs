/*
 * Binds permission models. After resolution, a permission whose grantee is bound to a principal
 * model is added to that principal's permissions, and the StatusChanged flag stops it from being
 * added twice for the same bind.
 */
using Devart.SytaTor.DbObjectModels;
using Devart.Shell;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlPermissionModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlPermissionModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
    {
    }
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DbObjectType.Permission;
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      // ResolvePermission runs before the base step, and its outcome doesn't change the value
      // returned.
      this.ResolvePermission(modelInfo);
      return base.AfterResolve(modelInfo);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ResolvePermission(BinderModelInfo modelInfo)
    {
      SqlPermissionModel sqlPermissionModel = modelInfo.Model as SqlPermissionModel;
      if (sqlPermissionModel.Grantee == null)
      {
        return;
      }
      SqlPrincipalModel sqlPrincipalModel = sqlPermissionModel.Grantee.Object as SqlPrincipalModel;
      // If the grantee isn't bound to a principal yet, nothing happens and the flag stays clear,
      // so a later pass can still add the permission.
      if (sqlPrincipalModel != null && !modelInfo.Status.HasFlag(BindStatus.StatusChanged))
      {
        sqlPrincipalModel.AddPermission(sqlPermissionModel);
        modelInfo.Status |= BindStatus.StatusChanged;
      }
    }
  }
}
