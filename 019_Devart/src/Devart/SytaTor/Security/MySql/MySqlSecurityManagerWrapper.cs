/*
 * Under the SecurityManager feature, registers a MySQL security manager with the IoC container; it
 * reuses the base class and supplies its own tool window identifier.
 */
using Devart.SytaTor.Security;
using Devart.Shell;

namespace Devart.SytaTor.Security.MySql
{
	[IocRegistration(Feature = "SecurityManager")]
	public class IocModuleRegistration : IIocModuleRegistration
	{
		public void Register(IIocContainerBuilder builder)
		{
			builder.RegisterSingletone<MySqlSecurityManagerWrapper, SytaTor.ISecurityManager>();
		}
	}
	public class MySqlSecurityManagerWrapper : SecurityManager
	{
		/// <summary>
		/// Only the MySQL tool window GUID passed to the base constructor differs from the base
		/// class.
		/// </summary>
		public MySqlSecurityManagerWrapper() : base(Constants.MySqlSecurityManagerToolWindowGuid)
		{
		}
	}
}
