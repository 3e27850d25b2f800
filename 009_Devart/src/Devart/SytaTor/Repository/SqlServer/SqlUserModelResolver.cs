/*
 * Binds user models. Before the base after-resolution step runs, it marks a user as a system
 * object when ModelUtils identifies its name as a system-named principal.
 */
using Devart.SytaTor.DbObjectModels;
using System.Runtime.CompilerServices;
using Devart.Shell;
namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlUserModelResolver : SqlServerModelResolver
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlUserModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
    {
    }
    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DbObjectType.User;
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      // IsSystem is only ever set here, never cleared, so a user that was already marked as system
      // stays that way.
      if (ModelUtils.IsSystemNamedPrincipal(modelInfo.Model.Name))
      {
        modelInfo.Model.IsSystem = true;
      }
      return base.AfterResolve(modelInfo);
    }
  }
}
