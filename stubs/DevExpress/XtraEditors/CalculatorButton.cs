// Stand-in for the DevExpress XtraEditors CalculatorButton: a small flat push button (the close button of panels).
using System.ComponentModel;

namespace DevExpress.XtraEditors
{
  [ToolboxItem(false)]
  public class CalculatorButton : SimpleButton
  {
  }
}
