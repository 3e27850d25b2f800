using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The database explorer: its tool window and tree (hierarchy window), the connection selected in it, and the data
  /// objects it makes when nodes are dragged or copied.
  /// </summary>
  public interface IExplorerService
  {
    /// <summary>The connection of the selected node; null when none is selected.</summary>
    IDataConnection CurrentConnection { get; }

    IHierarchyWindow HierarchyWindow { get; }

    IWindow Window { get; }

    event DataObjectCreatedEventHandler DataObjectCreated;
  }
}
