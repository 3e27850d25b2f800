using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// The message service's boxes chosen by a <see cref="MessageIcon"/> (the other half of
  /// 071_DevartShell/src/MessageService.cs): shown as its custom message boxes with the
  /// matching standard picture.
  /// </summary>
  public partial class MessageService
  {
    public int ShowMessage(IWin32Window owner, string message, string caption, string[] buttonTexts, int defaultButton, int cancelButton, MessageIcon icon)
    {
      return ShowCustomMessage(owner, message, caption, buttonTexts, defaultButton, cancelButton, ToMessageBoxIcon(icon));
    }

    public int ShowMessage(IWin32Window owner, string message, string caption, string helpKeyword, string[] buttonTexts, int defaultButton, int cancelButton, MessageIcon icon)
    {
      return ShowCustomMessage(owner, message, caption, helpKeyword, buttonTexts, defaultButton, cancelButton, ToMessageBoxIcon(icon));
    }

    public int ShowMessage(IWin32Window owner, string message, string caption, string helpKeyword, string[] buttonTexts, int defaultButton, int cancelButton, MessageIcon icon, string checkBoxText, ref bool checkBoxChecked)
    {
      return ShowCustomMessage(owner, message, caption, helpKeyword, buttonTexts, defaultButton, cancelButton, ToMessageBoxIcon(icon), checkBoxText, ref checkBoxChecked);
    }

    public void ShowMessage(IWin32Window owner, string message, MessageIcon icon)
    {
      if (ServiceManager.Shell.IdeType != IdeType.VSEmbedded)
        ShowMessageBox(owner, message, defaultCaption, MessageBoxButtons.OK, ToMessageBoxIcon(icon));
    }

    /// <summary>The standard picture of the icon; a success is shown as information, a question without icon as none.</summary>
    private static MessageBoxIcon ToMessageBoxIcon(MessageIcon icon)
    {
      switch (icon)
      {
        case MessageIcon.Question:
          return MessageBoxIcon.Question;
        case MessageIcon.Warning:
          return MessageBoxIcon.Warning;
        case MessageIcon.Error:
          return MessageBoxIcon.Error;
        case MessageIcon.Information:
        case MessageIcon.Success:
          return MessageBoxIcon.Information;
        default:
          return MessageBoxIcon.None;
      }
    }
  }
}
