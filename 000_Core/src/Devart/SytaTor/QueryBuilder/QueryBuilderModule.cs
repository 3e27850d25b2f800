using System;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.SytaTor.QueryBuilder.Integration;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The query builder's module (004's command group is keyed to its GUID): it registers the builder's commands and
  /// serves IQueryBuilderService, through which the SQL document's Design view and its Design and Insert Query
  /// commands open the builder. Built with 004; no registry entry loads it while 004 is out.
  /// </summary>
  [Guid("80402d26-a665-4f78-9d3c-cb160d8e11bd")]
  public sealed class QueryBuilderModule : IModule
  {
    private readonly IQueryBuilderService service = new QueryBuilderService();

    public void Attach()
    {
    }

    public void Detach()
    {
    }

    public void SetupUI()
    {
      QueryBuilderUI.SetupUI();
    }

    public IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      return null;
    }

    public object GetService(Guid serviceId)
    {
      return serviceId == typeof(IQueryBuilderService).GUID ? service : null;
    }
  }
}
