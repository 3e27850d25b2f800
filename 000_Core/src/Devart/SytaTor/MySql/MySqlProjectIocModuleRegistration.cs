using Devart.Shell;

namespace Devart.SytaTor.MySql
{
  /// <summary>The MySQL provider's New Project wizard, which 002's provider module resolves from the MySQL container by name.</summary>
  [IocRegistration(ContainerId = Constants.MySqlProviderIdString)]
  public class MySqlProjectIocModuleRegistration : IIocModuleRegistration
  {
    public void Register(IIocContainerBuilder builder)
    {
      builder.Register<MySqlProjectWizard, IWizard>("ProjectWizard");
    }
  }
}
