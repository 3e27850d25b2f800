using System;
using System.Drawing;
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

    /// <summary>Raised after a debug session ended.</summary>
    event EventHandler AfterTerminate;

    event EventHandler<DebugBreakEventArgs> Break;

    /// <summary>Whether a debug session runs.</summary>
    bool IsStarted();

    /// <summary>Whether the session waits for the user (stopped at a step or breakpoint).</summary>
    bool IsWaiting();

    /// <summary>Stops the debug session (asking the user first with prompt); false when the user refuses.</summary>
    bool TerminateDebug(bool prompt);

    /// <summary>The state of the session.</summary>
    DebugStatus Status { get; }

    /// <summary>Whether the session debugs the document of this moniker.</summary>
    bool IsDocumentDebugging(string moniker);

    /// <summary>Starts a session on the target.</summary>
    void StartDebug(DebugTarget target);

    /// <summary>Lets the running session go on to the position in the document.</summary>
    void RunToCursor(Devart.SytaTor.IDebugDocument document, Point position);

    DebugVariable GetVariable(string path, IStackFrame frame);
  }
}
