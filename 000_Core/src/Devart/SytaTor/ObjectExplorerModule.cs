using System;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's database explorer module (CommonModules.ObjectExplorer), registered in Studio/registry; the
  /// providers and the connection support turn their explorer parts on while it is registered. It gives the
  /// explorer service (054's ExplorerService, one for the shell's container, where most callers resolve it,
  /// and for the service list), the explorer tool window's control and the explorer's option group (035's
  /// DbExplorerOptionGroup, where the explorer keeps its active connection) with its options page (054's
  /// DbExplorerGeneralOptions), as 054's module and package do in Visual Studio.
  /// </summary>
  [Guid(CommonModules.ObjectExplorer)]
  [IocRegistration]
  public sealed class ObjectExplorerModule : IModule, IIocModuleRegistration, IOptionProvider
  {
    public void Register(IIocContainerBuilder builder)
    {
      ServiceManager.Container.RegisterSingletone<ExplorerService, IExplorerService>();
    }

    public void Attach()
    {
    }

    public void Detach()
    {
    }

    /// <summary>The View menu's place of the explorer's window, after the shell's Output, Error List and Properties.</summary>
    public void SetupUI()
    {
      ServiceManager.CommandBars.AddBarControl(CommandBarControlType.Button, "ShowExplorer", "SytaTor", "CRViewMenu", 2040, null);
    }

    public IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      return windowId == KnownGuids.IndiaGuid ? ((ExplorerService)ServiceManager.Container.Resolve<IExplorerService>()).GetToolWindowControl() : null;
    }

    public object GetService(Guid serviceId)
    {
      return serviceId == typeof(IExplorerService).GUID ? ServiceManager.Container.Resolve<IExplorerService>() : null;
    }

    public IOptionGroup CreateOptionGroup(string id)
    {
      return id == "DbExplorer" ? new DbExplorerOptionGroup() : null;
    }

    public IOptionPage CreateOptionPage(string id)
    {
      // The explorer's page of the options (054's, "DbExplorer\General" in Visual Studio's options).
      return id == "DbExplorerGeneral" ? new DbExplorerGeneralOptions() : null;
    }
  }
}
