using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.UI.Tree;

namespace Devart.SytaTor
{
  /// <summary>
  /// The database explorer's tool window control, made by 054's ExplorerService for the explorer window
  /// ({FCED07FC-…}): 043's tree over the connection list (035's DataConnectionService, whose connections
  /// unfold into their own trees), with the explorer's current connection following the selection.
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
      this.tree.SelectionChanged += delegate { explorer.UpdateCurrentConnection(); };
    }

    public IHierarchyWindow GetHierarchyWindow()
    {
      return this.tree;
    }
  }
}
