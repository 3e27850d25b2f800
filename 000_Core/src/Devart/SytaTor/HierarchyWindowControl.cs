using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.UI.Tree;

namespace Devart.SytaTor
{
  /// <summary>
  /// The database explorer's tool window control, made by 054's ExplorerService for the explorer window
  /// ({FCED07FC-…}): 043's tree over the connection list (035's DataConnectionService, whose connections
  /// unfold into their own trees), with the explorer's current connection following the selection from the first.
  /// </summary>
  internal sealed class HierarchyWindowControl : ToolWindowControl
  {
    private readonly HierarchyControl tree = new HierarchyControl();

    public HierarchyWindowControl(ExplorerService explorer)
    {
      this.tree.Dock = DockStyle.Fill;
      this.tree.MultipleSelect = true;
      this.Controls.Add(this.tree);
      this.tree.AddHierarchy((IHierarchy)ServiceManager.GetService<IDataConnectionService>());
      // The tree selects its first connection as it loads, before the explorer listens, and a click on the node
      // already selected changes nothing: the explorer's connection (kept in its options) is selected instead, or
      // else the one selected becomes the explorer's.
      if (explorer.CurrentConnection != null)
        this.tree.SelectNode(explorer.CurrentConnection, true);
      else if (ExplorerService.GetConnectionsFromSelection(this.tree).Count == 1)
        explorer.CurrentConnection = ExplorerService.GetConnectionsFromSelection(this.tree)[0];
      this.tree.SelectionChanged += delegate { explorer.UpdateCurrentConnection(); };
    }

    public IHierarchyWindow GetHierarchyWindow()
    {
      return this.tree;
    }
  }
}
