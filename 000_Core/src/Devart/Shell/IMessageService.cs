using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Shows the program's message, question, warning and error boxes, with the program's name as
  /// the default caption.
  /// </summary>
  [Guid("74B8E216-343A-4F78-9A1C-8AD22EAFA61C")]
  public interface IMessageService
  {
    string DefaultCaption { get; }

    /// <summary>Asks a yes/no question; true for yes.</summary>
    bool AskQuestion(IWin32Window owner, string question);

    bool AskQuestion(IWin32Window owner, string question, string caption);

    /// <summary>Asks the question made from the format and arguments; the caption comes first here.</summary>
    bool AskQuestion(IWin32Window owner, string caption, string format, params object[] args);

    bool AskQuestionFormatted(IWin32Window owner, string format, params object[] args);

    /// <summary>Shows a box with the given buttons; the index of the button pressed.</summary>
    int ShowCustomMessage(IWin32Window owner, string message, string caption, string[] buttonTexts, int defaultButton, int cancelButton, MessageBoxIcon icon);

    int ShowCustomMessage(IWin32Window owner, string message, string caption, string helpKeyword, string[] buttonTexts, int defaultButton, int cancelButton, MessageBoxIcon icon);

    int ShowCustomMessage(IWin32Window owner, string message, string caption, string helpKeyword, string[] buttonTexts, int defaultButton, int cancelButton, MessageBoxIcon icon, string checkBoxText, ref bool checkBoxChecked);

    /// <summary>Shows a box with the given buttons and picture; the index of the button pressed.</summary>
    int ShowMessage(IWin32Window owner, string message, string caption, string[] buttonTexts, int defaultButton, int cancelButton, MessageIcon icon);

    int ShowMessage(IWin32Window owner, string message, string caption, string helpKeyword, string[] buttonTexts, int defaultButton, int cancelButton, MessageIcon icon);

    int ShowMessage(IWin32Window owner, string message, string caption, string helpKeyword, string[] buttonTexts, int defaultButton, int cancelButton, MessageIcon icon, string checkBoxText, ref bool checkBoxChecked);

    void ShowError(IWin32Window owner, Exception ex);

    void ShowError(IWin32Window owner, string message);

    void ShowError(IWin32Window owner, string format, params object[] args);

    /// <summary>Shows an information box.</summary>
    void ShowMessage(IWin32Window owner, string message);

    void ShowMessage(IWin32Window owner, string message, string caption);

    /// <summary>Shows a box with the message and the icon's picture, under the default caption.</summary>
    void ShowMessage(IWin32Window owner, string message, MessageIcon icon);

    void ShowMessage(IWin32Window owner, string caption, string format, params object[] args);

    void ShowMessageFormatted(IWin32Window owner, string format, params object[] args);

    void ShowWarning(IWin32Window owner, string message);

    void ShowWarning(IWin32Window owner, string format, params object[] args);
  }
}
