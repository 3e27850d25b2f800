using DevExpress.XtraEditors;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The studio's list box of items with images (folder contents, database objects): the image list
  /// box of the controls library.
  /// </summary>
  public class ImageListBox : ImageListBoxControl
  {
  }
}
