using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The view info of the shell's image combo boxes (connection lists): what their painter draws.
  /// </summary>
  public class ImageComboBoxEditViewInfoEx : ComboBoxViewInfo
  {
    public ImageComboBoxEditViewInfoEx(RepositoryItem item)
      : base(item)
    {
    }
  }
}
