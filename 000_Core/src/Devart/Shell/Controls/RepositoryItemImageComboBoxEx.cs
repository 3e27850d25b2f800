using DevExpress.XtraEditors.Repository;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The image combo box editor settings the shell's combo boxes create (command bar image combo
  /// boxes, connection lists): items with a description and an image index from SmallImages.
  /// </summary>
  public class RepositoryItemImageComboBoxEx : RepositoryItemImageComboBox
  {
  }
}
