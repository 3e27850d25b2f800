/*
 * Registers the MySQL security manager wrapper as the singleton ISecurityManager, and marks the
 * registration with the SecurityManager feature.
 */
using Devart.Shell;

namespace Devart.SytaTor.SecurityManager.MySql
{
    [IocRegistration(Feature = "SecurityManager")]
    internal class IocModuleRegistration : IIocModuleRegistration
    {
        public void Register(IIocContainerBuilder builder)
        {
            builder.RegisterSingletone<MySqlSecurityManagerWrapper, ISecurityManager>();
        }
    }
}
