using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>A panel with a button that collapses or expands the pane it belongs to.</summary>
  public class PanelWithCollapseButton : Panel
  {
    public event HandledEventHandler ExpandCollapseClick;

    public bool Collapsed { get; set; }
  }
}
