using System.Windows.Forms;

namespace Devart.Shell.Studio.Main
{
  /// <summary>
  /// Handles a window message of the main form; as a filter, true means the message is consumed.
  /// </summary>
  internal delegate bool MessageHandler(ref Message message);
}
