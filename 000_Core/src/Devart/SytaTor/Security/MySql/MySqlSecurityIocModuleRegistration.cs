using Devart.Shell;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>The MySQL security manager's tree, security object and comparison service, which it resolves from the MySQL container.</summary>
  [IocRegistration(ContainerId = Constants.MySqlProviderIdString)]
  public class MySqlSecurityIocModuleRegistration : IIocModuleRegistration
  {
    public void Register(IIocContainerBuilder builder)
    {
      builder.Register<MySqlSecurityHierarchy, ISecurityDataConnectionHierarchy>();
      builder.Register<MySqlSecurityObject, IDbSecurityObject>();
      // The editors script a user's or role's changes through the container's comparison service (the control resolves it too).
      builder.RegisterSingletone<Devart.SytaTor.Compare.ComparisonService, IComparisonService>();
      builder.Register<Devart.SytaTor.Compare.ComparisonServiceParameters, IComparisonServiceParameters>();
    }
  }
}
