using System;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.SytaTor.QueryBuilder.Integration;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The query builder's module (004's command group is keyed to its GUID): it registers the builder's commands and
  /// serves IQueryBuilderService, through which the SQL document's Design view and its Design and Insert Query
  /// commands open the builder; it makes the "QueryBuilder" option group (004's QueryBuilderOptionGroup: the diagram's
  /// grid, snap and shadows, the names' qualification). Studio/registry loads it for the service and the group.
  /// </summary>
  [Guid("80402d26-a665-4f78-9d3c-cb160d8e11bd")]
  public sealed class QueryBuilderModule : IModule, IOptionProvider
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

    public IOptionGroup CreateOptionGroup(string id)
    {
      return id == "QueryBuilder" ? new QueryBuilderOptionGroup() : null;
    }

    public IOptionPage CreateOptionPage(string id)
    {
      return null;
    }
  }
}
