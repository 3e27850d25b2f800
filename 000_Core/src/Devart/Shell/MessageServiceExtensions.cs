using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>ShowInformation, the name some callers give to the message service's information box.</summary>
  public static class MessageServiceExtensions
  {
    /// <summary>Shows an information box, as ShowMessage.</summary>
    public static void ShowInformation(this IMessageService messageService, IWin32Window owner, string message)
    {
      messageService.ShowMessage(owner, message);
    }

    /// <summary>Shows an information box with the text made from the format, as ShowMessageFormatted.</summary>
    public static void ShowInformation(this IMessageService messageService, IWin32Window owner, string format, params object[] args)
    {
      messageService.ShowMessageFormatted(owner, format, args);
    }
  }
}
