using System.Windows.Forms;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The dialog that creates a repository link (given none) or edits the one it is given.
  /// </summary>
  public interface IRepositoryEditorForm
  {
    IRepositoryInfo RepositoryInfo { get; set; }

    DialogResult ShowDialog();
  }
}
