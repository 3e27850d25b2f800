using System.ComponentModel;

namespace Devart.Shell.Debugger
{
  /// <summary>The arguments of a debug session that is about to end; a handler may cancel the end.</summary>
  public class DebugCancelEventArgs : CancelEventArgs
  {
  }
}
