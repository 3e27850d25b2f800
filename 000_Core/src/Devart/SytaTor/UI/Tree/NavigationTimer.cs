using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.SytaTor.UI.Tree
{
  /// <summary>
  /// The timer that records a selected node in the navigation history once the selection rests: it keeps the path to record.
  /// </summary>
  public class NavigationTimer : Timer
  {
    private NodePath path = NodePath.Empty;

    public NavigationTimer(IContainer container)
      : base(container)
    {
    }

    public NodePath GetPath()
    {
      return path;
    }

    public void SetPath(NodePath path)
    {
      this.path = path;
    }
  }
}
