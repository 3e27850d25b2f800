// Stand-in for the DevExpress.XtraVerticalGrid.Editors namespace: 071 OptionTreeNode imports it but takes no type from it (the
// grid's editors are the XtraEditors repository items), so it holds one empty class only to exist in the stub assembly.
namespace DevExpress.XtraVerticalGrid.Editors
{
  public static class PropertyGridEditors
  {
  }
}
