/*
 * Declares a callback type for handling asynchronous exception events.
 */
using AsyncErrors;
using System.Windows.Forms;

namespace AsyncErrors
{
  /// <summary>
  /// Handlers receive only the event arguments, with no sender parameter.
  /// </summary>
  internal delegate void AsyncExceptionHandler(Devart.Shell.AsyncExceptionEventArgs e);
}
