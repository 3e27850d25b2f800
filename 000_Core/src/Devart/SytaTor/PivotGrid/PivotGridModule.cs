using System;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor.PivotGrid
{
  /// <summary>
  /// Stands in for the pivot grid module, which no file holds: registered in Studio/registry, it serves
  /// IPivotGridService, which makes the SQL document's PivotGrid view as a grid of the table it is handed.
  /// </summary>
  [Guid("75d852c4-ebba-436c-a05b-281e49ac090a")]
  public sealed class PivotGridModule : IModule, IPivotGridService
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
      return serviceId == typeof(IPivotGridService).GUID ? this : null;
    }

    public IDocumentViewControl CreatePivotGrid()
    {
      return new PivotGridViewControl();
    }
  }
}
