using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Debugger
{
  /// <summary>
  /// The debugger of the shell's documents; tells when a debug session has started.
  /// </summary>
  [Guid("2677BDD8-9AC9-4F39-BF09-A700FFE395EA")]
  public interface IDebuggerService
  {
    /// <summary>Raised when a debug session has started; the arguments carry its context.</summary>
    event EventHandler<DebugEventArgs> Started;
  }
}
