using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The database explorer: its tool window and tree (hierarchy window), the connection selected in it, and the data
  /// objects it makes when nodes are dragged or copied.
  /// </summary>
  [System.Runtime.InteropServices.Guid("DDBEB54F-7CB8-476B-94F1-C338CE94BA33")]
  public interface IExplorerService
  {
    /// <summary>The connection of the selected node; null when none is selected.</summary>
    IDataConnection CurrentConnection { get; }

    IHierarchyWindow HierarchyWindow { get; }

    IWindow Window { get; }

    event DataObjectCreatedEventHandler DataObjectCreated;
  }
}
