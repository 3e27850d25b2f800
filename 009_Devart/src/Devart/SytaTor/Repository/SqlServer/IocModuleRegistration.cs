/*
 * Registers the SQL Server provider's object binder and executor with the container builder,
 * pairing SqlServerObjectBinder with IDbObjectBinder and SqlServerExecutor with ServerExecutor.
 */
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.SytaTor.Repository.Describe;
namespace Devart.SytaTor.Repository.SqlServer
{
  [IocRegistration(ContainerId = Constants.SqlProviderIdString)] // the SQL Server provider's container, where its repository is resolved
  internal class IocModuleRegistration : IIocModuleRegistration
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Register(IIocContainerBuilder builder)
    {
      IocContainerExtentions.Register<SqlServerObjectBinder, IDbObjectBinder>(builder);
      IocContainerExtentions.Register<SqlServerExecutor, ServerExecutor>(builder);
    }
  }
}
