/*
 * Registers SQL Server implementations with the IoC container: two as singletons behind their
 * interfaces, and an environment descriptor through the plain Register call.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.Vs
{
	class IocModuleRegistration: IIocModuleRegistration
	{
		#region IIocModuleRegistration Members

		public void Register(IIocContainerBuilder builder)
		{
			builder.RegisterSingletone<FusionSqlServerInfo, IProductInfo>();
			builder.RegisterSingletone<IdeSqlServerProviderObjectFactory, IDatabaseProviderObjectFactory>();

			builder.Register<SqlServerEnvironmentDescriptor, IZalbeLiaEnvironmentDescriptor>();
		}

		#endregion
	}
}
