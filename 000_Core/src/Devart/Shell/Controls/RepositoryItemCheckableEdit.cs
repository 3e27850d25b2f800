using DevExpress.XtraEditors.Repository;

namespace Devart.Shell.Controls
{
  /// <summary>A grid's check editor of IncludeInfo cells: a disabled cell (no check possible) shows nothing.</summary>
  public class RepositoryItemCheckableEdit : RepositoryItemCheckEdit
  {
    public override string GetDisplayText(object editValue)
    {
      IncludeInfo info = editValue as IncludeInfo;
      return info != null ? info.ToString() : base.GetDisplayText(editValue);
    }
  }
}
