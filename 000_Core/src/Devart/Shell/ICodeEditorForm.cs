using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// The dialog that edits a code fragment in a code editor: its title, the description above the
  /// editor, the editor itself and the help keyword of its Help button.
  /// </summary>
  public interface ICodeEditorForm
  {
    string Caption { get; set; }

    string CodeDescription { get; set; }

    ICodeEditor Editor { get; }

    string HelpKeyword { get; set; }

    DialogResult ShowDialog();
  }
}
