using DevExpress.XtraEditors;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// An image combo box whose edit value is the item chosen last (the connection lists, the category selector).
  /// </summary>
  public class ComboBoxWithActiveItem : ImageComboBoxEdit
  {
  }
}
