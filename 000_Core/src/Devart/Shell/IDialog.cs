using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>A dialog that a container makes by name and that its caller shows modally.</summary>
  public interface IDialog
  {
    DialogResult ShowDialog();
  }
}
