using System.Windows.Forms;

namespace Devart.Windows.Forms
{
  /// <summary>The studio's flow layout panel: its children in a row (or column), as WinForms lays them out.</summary>
  public class DFlowLayoutPanel : FlowLayoutPanel
  {
  }
}
