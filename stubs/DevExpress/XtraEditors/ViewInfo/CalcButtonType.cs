// Stand-in for DevExpress.XtraEditors.ViewInfo.CalcButtonType: the kinds of a calculator-style button (set by designers on buttons).
namespace DevExpress.XtraEditors.ViewInfo
{
  public enum CalcButtonType
  {
    None,
    Simple,
    DropDown,
    Minus
  }
}
