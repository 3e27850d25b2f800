using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// SQL Server controller (027's SqlServerCompleteFactory) of object navigation: the navigation
  /// controller, which shows no popup and so takes no layout manager.
  /// </summary>
  internal class ObjectNavigationController : NavigationController
  {
    public ObjectNavigationController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
      IHostManager hostManager)
      : base(container, host, environment, hostManager, null)
    {
    }

    public override ZalbeLiaFeature Feature { get { return ZalbeLiaFeature.ObjectNavigation; } }
  }
}
