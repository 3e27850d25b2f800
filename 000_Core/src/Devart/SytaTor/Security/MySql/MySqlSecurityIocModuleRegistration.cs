using Devart.Shell;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>The MySQL security manager's tree and security object, which it resolves from the MySQL container.</summary>
  [IocRegistration(ContainerId = Constants.MySqlProviderIdString)]
  public class MySqlSecurityIocModuleRegistration : IIocModuleRegistration
  {
    public void Register(IIocContainerBuilder builder)
    {
      builder.Register<MySqlSecurityHierarchy, ISecurityDataConnectionHierarchy>();
      builder.Register<MySqlSecurityObject, IDbSecurityObject>();
    }
  }
}
