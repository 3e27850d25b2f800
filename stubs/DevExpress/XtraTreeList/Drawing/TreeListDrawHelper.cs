// Stand-in for the DevExpress.XtraTreeList.Drawing namespace: 070 EnvShortcutOptionsPage imports it but takes no type from it
// (its custom-draw event args are in DevExpress.XtraTreeList), so it holds one empty class only to exist in the stub assembly.
namespace DevExpress.XtraTreeList.Drawing
{
  public static class TreeListDrawHelper
  {
  }
}
