using System;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The studio's projects module (CommonModules.Projects), registered in Studio/registry: it gives the project
  /// service, whose presence turns on the shell's project support (open, save, close projects).
  /// </summary>
  [Guid(CommonModules.Projects)]
  public sealed class ProjectsModule : IModule
  {
    public void Attach()
    {
    }

    public void Detach()
    {
    }

    public void SetupUI()
    {
    }

    public IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      return null;
    }

    public object GetService(Guid serviceId)
    {
      return serviceId == typeof(IProjectService).GUID ? new StudioProjectService() : null;
    }
  }
}
