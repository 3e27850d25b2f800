using DevExpress.XtraBars;

namespace Devart.SytaTor.ZalbeLia.Integration
{
  /// <summary>A menu item of a title expression: shows its caption and the expression as written.</summary>
  public class ExpressionBarItem : BarButtonItem
  {
    public ExpressionBarItem(BarManager manager, string[] texts) : base(manager, texts[1] + "\t" + texts[0])
    {
    }
  }
}
