using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Devart.Shell.Common;
using System.Windows.Forms;

namespace Devart.Common {
  /// <summary>
  /// ClipboardHelper description
  /// </summary>
  public static class ClipboardHelper {

    ///<summary>
    /// Copies the contents of a string to the clipboard. If the string is empty (NULL), does nothing.
    ///</summary>
    ///<param name="text">The string containing the data to clipboard.</param>
    public static void SetDataToClipboard(string text) {
      // Null and empty text are skipped, so the clipboard keeps whatever it held before.
      if (!string.IsNullOrEmpty(text)) {
        try {
          Clipboard.SetText(text);
        } catch (ExternalException) { // Выдает исключение при занятости буфера
        } catch (System.Threading.ThreadStateException exception) {
          // A thread-state failure is only traced and never rethrown, so callers cannot tell it
          // from success.
          Tracer.WriteErrorLine(exception.Message);
        }
      }
    }
  }
}
