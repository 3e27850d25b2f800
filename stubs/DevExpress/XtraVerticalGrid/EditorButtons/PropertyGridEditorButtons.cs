// Stand-in for the DevExpress.XtraVerticalGrid.EditorButtons namespace: 071 OptionTreeNode imports it but takes no type from it
// (editor buttons are XtraEditors.Controls.EditorButton), so it holds one empty class only to exist in the stub assembly.
namespace DevExpress.XtraVerticalGrid.EditorButtons
{
  public static class PropertyGridEditorButtons
  {
  }
}
