/*
 * Binds the SQL Server implementations of the executor, connection support, DML helper, provider
 * object factory, database provider and object path builder to their interfaces in the container,
 * using RegisterSingletone for the factory and the path builder.
 */
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer
{
	public class IocModuleRegistration : Devart.Shell.IIocModuleRegistration
	{
		public void Register(Devart.Shell.IIocContainerBuilder builder)
		{
			builder.Register<MsSqlExecutor, ISqlExecutor>();
			builder.Register<SqlDataConnectionSupport, IDataConnectionSupport>();
			builder.Register<DmlSupport.SqlDmlObjectHelper, IDmlObjectHelper>();
			builder.RegisterSingletone<SqlProviderObjectFactory, IDatabaseProviderObjectFactory>();
			
			builder.Register<SqlServerProviders.SqlServerProvider, IDatabaseProvider>();
			builder.RegisterSingletone<ObjectPaths.DbObjectPathBuilder, IDbObjectPathBuilder>();
		}
	}
}
