using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.SytaTor.Repository.Describe;
namespace Devart.SytaTor.Repository.SqlServer
{
  internal class IocModuleRegistration : IIocModuleRegistration
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Register(IIocContainerBuilder builder)
    {
      // Makes SqlServerObjectBinder the binder and SqlServerExecutor the executor that the
      // container hands out for this server type.
      IocContainerExtentions.Register<SqlServerObjectBinder, IDbObjectBinder>(builder);
      IocContainerExtentions.Register<SqlServerExecutor, ServerExecutor>(builder);
    }
  }
}
