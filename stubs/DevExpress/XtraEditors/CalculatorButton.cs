// Stand-in for the DevExpress XtraEditors CalculatorButton: a small flat push button (the close button of panels).
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
  [ToolboxItem(false)]
  public class CalculatorButton : SimpleButton
  {
    /// <summary>The button's look (the gallery strip's close button is UltraFlat): the border the button draws.</summary>
    public BorderStyles ButtonStyle
    {
      get { return BorderStyle; }
      set { BorderStyle = value; }
    }
  }
}
