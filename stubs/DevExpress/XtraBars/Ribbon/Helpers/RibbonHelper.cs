// Stand-in for the DevExpress.XtraBars.Ribbon.Helpers namespace: the studio's bar controls (071 BarControlBase) import it but
// take no type from it, so it holds one empty helper class only to exist in the stub assembly.
namespace DevExpress.XtraBars.Ribbon.Helpers
{
  public static class RibbonHelper
  {
  }
}
