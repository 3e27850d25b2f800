using Devart.Shell;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// The data comparison and its wizard in the MySQL provider's comparison container (its comparison service is the
  /// security manager's registration), where 054's package command resolves them when MySQL is the IDE's provider.
  /// </summary>
  [IocRegistration(ContainerId = Constants.MySqlProviderIdString)]
  public class MySqlDataComparisonIocModuleRegistration : IIocModuleRegistration
  {
    public void Register(IIocContainerBuilder builder)
    {
      builder.Register<Wizards.DataComparerWizard, IDataComparisonWizard>();
      builder.Register<DataComparer, IDataComparison>();
    }
  }
}
