/*
 * Maps SqlServerObjectBinder to IDbObjectBinder and SqlServerExecutor to ServerExecutor in the IoC
 * container builder.
 */
using Devart.SytaTor.Repository.Describe;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	public class IocModuleRegistration : IIocModuleRegistration
	{
		public void Register(IIocContainerBuilder builder)
		{
			builder.Register<SqlServerObjectBinder, IDbObjectBinder>();
			builder.Register<SqlServerExecutor, ServerExecutor>();
		}
	}
}
