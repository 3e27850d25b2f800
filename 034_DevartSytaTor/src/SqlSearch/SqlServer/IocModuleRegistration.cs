/*
 * Registers the SQL Server object finder with the IoC container for the Search feature, through
 * RegisterSingletone, as the IDbObjectFindProvider implementation.
 */
using System.Reflection;
using Devart.SytaTor;
using Devart.SytaTor.SqlSearch;
using Devart.Shell;


namespace Devart.SytaTor.SqlSearch.SqlServer
{
	[Obfuscation(Exclude = true)]
	[IocRegistration(Feature = "Search")]
	internal class IocModuleRegistration: IIocModuleRegistration
	{
		#region IIocModuleRegistration Members

		public void Register(IIocContainerBuilder builder)
		{
			builder.RegisterSingletone<SytaTor.SqlServer.SqlObjectFindProvider, IDbObjectFindProvider>();
		}

		#endregion IIocModuleRegistration Members
	}
}
